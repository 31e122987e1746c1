/*
 * Runs Program.Main twice with console output captured: once saving an invoice for payment 1, and
 * once with an empty customer name. It then checks the printed lists, the invoice's tax line and
 * the refusal message.
 */
using System;
using System.IO;
using WyglClass.Example;
using Xunit;

namespace WyglClass.Tests
{
    public class ExampleTests : Page
    {
        [Fact]
        public void Main_PrintsEachListAndTheInvoiceLines()
        {
            Sql(@"INSERT INTO SH_StoreHouseBill (ID,BillNo,BillType,InOutOpdate,CreateUserID) VALUES (1,'RK001',1,'2026-01-01',7);
INSERT INTO Wygl_Charge_SysSubject VALUES ('WYF','物业费',0.06);
INSERT INTO Wygl_Charge_Payment VALUES (1,'WYF',106.00);");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Main(new[] { "7", "", "客户甲", "1" }));
                Assert.Equal(0, Program.Main(new[] { "7", "", "", "1" }));
            }
            finally
            {
                // Restored in finally so a Main that throws does not leave later tests writing
                // into this buffer.
                Console.SetOut(console);
            }
            foreach (string list in new[] { "Query", "QueryApplyBillList", "QueryBuyInBillList", "QueryInBillList", "QueryOutBillListPage" })
            {
                Assert.Contains(list + ": 1" + Environment.NewLine + "  RK001" + Environment.NewLine, output.ToString());
            }
            // 106.00 at rate 0.0600 gives tax 6.00. The refusal message comes last because the
            // second run prints its five lists before saving.
            Assert.Contains("物业费\t106.00\t0.0600\t6.00" + Environment.NewLine, output.ToString());
            Assert.EndsWith("客户名称不能为空" + Environment.NewLine, output.ToString());
        }
    }
}
