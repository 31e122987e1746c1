/*
 * Tests that BillTax.DZFPBillInputSave saves an invoice entry with one tax line per charge, and
 * that a refused call returns null with a message and writes nothing. The constructor seeds two
 * subjects, two payments and a prepayment after Page has emptied the tables. Save fixes every
 * argument except the serial, customer and charge IDs.
 */
using System.Data;
using System.Linq;
using WyglClass.Charge;
using Xunit;

namespace WyglClass.Tests
{
    public class BillTaxTests : Page
    {
        public BillTaxTests()
        {
            Sql(@"INSERT INTO Wygl_Charge_SysSubject VALUES ('WYF','物业费',0.06),('SF','水费',0.13);
INSERT INTO Wygl_Charge_Payment VALUES (1,'WYF',106.00),(2,'SF',100.00);
INSERT INTO Wygl_Charge_PrePayment VALUES (3,'WYF',53.00);");
        }

        private static DataTable Save(string fpqqlsh, string customerName, string paymentIds, string preIds, out string message)
        {
            return new BillTax().DZFPBillInputSave(fpqqlsh, customerName, "91310000", "上海 021-1234", "工行 6222", "", paymentIds, preIds,
                "开票人", "复核人", "收款人", "13800000000", "session", 0, 1, out message);
        }

        [Fact]
        public void DZFPBillInputSave_SavesTheEntryAndALinePerChargeWithItsTax()
        {
            // Payments 1 and 2 plus prepayment 3 give three lines. 106.00 at 6% splits into 100.00
            // + 6.00, 100.00 at 13% into 88.50 + 11.50, and 53.00 at 6% into 50.00 + 3.00. The
            // entry totals 259.00 with tax 20.50.
            DataTable lines = Save("Q001", "客户甲", "1,2", "3", out string message);
            Assert.Equal("", message);
            Assert.Equal(new[] { "物业费", "水费", "物业费" }, lines.Rows.Cast<DataRow>().Select(row => row["SubjectName"]));
            Assert.Equal(new[] { 6.00m, 11.50m, 3.00m }, lines.Rows.Cast<DataRow>().Select(row => (decimal)row["Tax"]));
            Assert.Equal(new[] { 100.00m, 88.50m, 50.00m }, lines.Rows.Cast<DataRow>().Select(row => (decimal)row["AmountNoTax"]));
            DataRow entry = Assert.Single(Rows("SELECT CustomerName, MobilePhone, TotalAmount, TotalTax FROM Wygl_Charge_DZFPBill").Rows.Cast<DataRow>());
            Assert.Equal(new object[] { "客户甲", "13800000000", 259.00m, 20.50m }, entry.ItemArray);
        }

        [Fact]
        public void DZFPBillInputSave_RefusesAndSavesNothing()
        {
            Save("Q001", "客户甲", "1", null, out string message);
            // The refused calls are: an empty serial, an empty customer, no charge IDs at all, the
            // serial Q001 already saved, and IDs matching no row. After each one, the entry and
            // detail line saved for Q001 must still be the only rows.
            foreach (string[] call in new[] {
                new[] { "", "客户甲", "2", null }, new[] { "Q002", "", "2", null }, new[] { "Q002", "客户甲", "", "" },
                new[] { "Q001", "客户甲", "2", null }, new[] { "Q002", "客户甲", "9", "8" } })
            {
                Assert.Null(Save(call[0], call[1], call[2], call[3], out message));
                Assert.NotEqual("", message);
                Assert.Equal(1, Rows("SELECT * FROM Wygl_Charge_DZFPBill").Rows.Count);
                Assert.Equal(1, Rows("SELECT * FROM Wygl_Charge_DZFPBillDetail").Rows.Count);
            }
        }
    }
}
