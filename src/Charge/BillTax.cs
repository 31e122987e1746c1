/*
 * Records an electronic invoice request: it checks the inputs, turns the selected paid and prepaid
 * charges into detail lines with the tax split out, then inserts one header row and returns the
 * saved lines. The request serial number FPQQLSH is the key that ties the header row to its detail
 * rows. Detail lines must be inserted before the header, because the header's totals are summed
 * from the detail table. The shorter overload forwards to the full one with empty reversal fields.
 */
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel;
using COSystemLib.Base;

namespace WyglClass.Charge
{
    public partial class BillTax : BusinessBase
    {
        /// <summary>
        /// Passes the name of the same bill table that this class inserts header rows into.
        /// </summary>
        public BillTax()
            : base("Wygl_Charge_DZFPBill")
        {

        }

        /// <summary>
        /// Overload for an ordinary invoice: it forwards with an empty customer email, an empty
        /// original invoice code and number, an original record ID of 0, and an empty reversal
        /// reason.
        /// </summary>
        public DataTable DZFPBillInputSave(
             string FPQQLSH              //发票请求流水号
            , string CustomerName             //客户名称
            , string CustomerTaxCode          //客户税号
            , string CustomerAddressPhone     //客户地址
            , string CustomerBankAccount      //客户开户银行帐号
            , string Remark                   //备注
            , string ChargePaymentID
            , string ChargePreID
            , string kPRUserName
            , string fHRUserName
            , string sKRUserName
            , string MobilePhone
            , string SessionID
            , int IsAlipayCharge
            , int DBID
            , out string Message
            , int nBillType = 0
            )
        {
            return DZFPBillInputSave(
             FPQQLSH              //发票请求流水号
            , CustomerName             //客户名称
            , CustomerTaxCode          //客户税号
            , CustomerAddressPhone     //客户地址
            , CustomerBankAccount      //客户开户银行帐号
            , Remark                   //备注
            , ChargePaymentID
            , ChargePreID
            , kPRUserName
            , fHRUserName
            , sKRUserName
            , MobilePhone
            , SessionID
            , IsAlipayCharge
            , DBID
            , ""
            , ""
            , ""
            , 0L
            , out Message
            , ""
            , nBillType
            );
        }

        /// <summary>
        /// 保存电子发票开票信息：按所选实收、预收费用生成发票明细（含税金额、税率、税额、不含税金额），
        /// 保存开票信息及明细，返回保存的明细；参数不全、流水号已保存或未找到费用时返回null，Message为原因
        /// </summary>
        public DataTable DZFPBillInputSave(
             string FPQQLSH              //发票请求流水号
            , string CustomerName             //客户名称
            , string CustomerTaxCode          //客户税号
            , string CustomerAddressPhone     //客户地址
            , string CustomerBankAccount      //客户开户银行帐号
            , string Remark                   //备注
            , string ChargePaymentID
            , string ChargePreID
            , string kPRUserName
            , string fHRUserName
            , string sKRUserName
            , string MobilePhone
            , string SessionID
            , int IsAlipayCharge
            , int DBID
            , string CustomerEmail            //客户邮箱
            , string YFPDM                    //原发票代码
            , string YFPHM                    //原发票号码
            , long YFPID                      //原发票记录ID
            , out string Message
            , string CHYY                     //冲红原因
            , int nBillType
            )
        {
            // Message is an out parameter, so it is cleared first; a successful save returns with
            // it still empty.
            Message = "";
            if (string.IsNullOrEmpty(FPQQLSH))
            {
                Message = "发票请求流水号不能为空";
                return null;
            }
            if (string.IsNullOrEmpty(CustomerName))
            {
                Message = "客户名称不能为空";
                return null;
            }
            // One ID list is enough, and both may be given; each non-empty list is processed in
            // the loop below.
            if (string.IsNullOrEmpty(ChargePaymentID) && string.IsNullOrEmpty(ChargePreID))
            {
                Message = "请选择要开票的费用";
                return null;
            }
            DataTable dtBill = new DataTable();
            // A serial number already in the header table is rejected before any detail rows are
            // written.
            DataSource.Query("SELECT FPQQLSH FROM Wygl_Charge_DZFPBill WHERE FPQQLSH=@FPQQLSH", new[] { new SqlParameter("@FPQQLSH", FPQQLSH) }, dtBill);
            if (dtBill.Rows.Count > 0)
            {
                Message = "发票请求流水号已保存：" + FPQQLSH;
                return null;
            }

            //每笔费用一行明细：税额=含税金额*税率/(1+税率)，保留两位小数
            string strSql = "INSERT INTO Wygl_Charge_DZFPBillDetail (FPQQLSH,ChargeID,SubjectName,Amount,TaxRate,Tax,AmountNoTax) "
                + " SELECT @FPQQLSH,p.ID,e.SubjectName,p.Amount,e.TaxRate,ROUND(p.Amount*e.TaxRate/(1+e.TaxRate),2),p.Amount-ROUND(p.Amount*e.TaxRate/(1+e.TaxRate),2) "
                + " FROM {0} p INNER JOIN Wygl_Charge_SysSubject e ON p.SubjectCode=e.SubjectCode "
                + " WHERE p.ID IN (SELECT F1 FROM dbo.f_splitstr(@ChargeID,',')) ORDER BY p.ID";
            // Each row pairs a source table with its comma-separated ID list. The table name goes
            // into the {0} placeholder by string.Format, because a table name cannot be passed as
            // a SQL parameter.
            string[,] charges = { { "Wygl_Charge_Payment", ChargePaymentID }, { "Wygl_Charge_PrePayment", ChargePreID } };
            int lineCount = 0;
            for (int i = 0; i < charges.GetLength(0); i++)
            {
                if (!string.IsNullOrEmpty(charges[i, 1]))
                {
                    // Only non-empty lists run the insert, and the values returned by Execute are
                    // added up. In the SQL, the INNER JOIN drops any charge whose SubjectCode has
                    // no subject row, so such a charge produces no line. For example, Amount 106
                    // at TaxRate 0.06 gives Tax ROUND(106*0.06/1.06,2) = 6.00 and AmountNoTax
                    // 100.00.
                    lineCount += DataSource.Execute(string.Format(strSql, charges[i, 0]), new[] { new SqlParameter("@FPQQLSH", FPQQLSH), new SqlParameter("@ChargeID", charges[i, 1]) });
                }
            }
            // Zero means neither table produced a line for the given IDs, so no header is written.
            if (lineCount == 0)
            {
                Message = "未找到要开票的费用";
                return null;
            }

            // TotalAmount and TotalTax are SUM(Amount) and SUM(Tax) over this serial number's
            // detail rows. For example, lines of 106 and 53 at 0.06 give a total of 159 and tax of
            // 6.00 + 3.00 = 9.00. Other values come from the parameters.
            DataSource.Execute("INSERT INTO Wygl_Charge_DZFPBill (FPQQLSH,CustomerName,CustomerTaxCode,CustomerAddressPhone,CustomerBankAccount,Remark,ChargePaymentID,ChargePreID,"
                + "KPRUserName,FHRUserName,SKRUserName,MobilePhone,SessionID,IsAlipayCharge,DBID,CustomerEmail,YFPDM,YFPHM,YFPID,CHYY,BillType,TotalAmount,TotalTax) "
                + " SELECT @FPQQLSH,@CustomerName,@CustomerTaxCode,@CustomerAddressPhone,@CustomerBankAccount,@Remark,@ChargePaymentID,@ChargePreID,"
                + "@KPRUserName,@FHRUserName,@SKRUserName,@MobilePhone,@SessionID,@IsAlipayCharge,@DBID,@CustomerEmail,@YFPDM,@YFPHM,@YFPID,@CHYY,@BillType,SUM(Amount),SUM(Tax) "
                + " FROM Wygl_Charge_DZFPBillDetail WHERE FPQQLSH=@FPQQLSH",
                new[] {
                    new SqlParameter("@FPQQLSH", FPQQLSH), new SqlParameter("@CustomerName", CustomerName), new SqlParameter("@CustomerTaxCode", CustomerTaxCode),
                    new SqlParameter("@CustomerAddressPhone", CustomerAddressPhone), new SqlParameter("@CustomerBankAccount", CustomerBankAccount),
                    new SqlParameter("@Remark", Remark), new SqlParameter("@ChargePaymentID", ChargePaymentID), new SqlParameter("@ChargePreID", ChargePreID),
                    new SqlParameter("@KPRUserName", kPRUserName), new SqlParameter("@FHRUserName", fHRUserName), new SqlParameter("@SKRUserName", sKRUserName),
                    new SqlParameter("@MobilePhone", MobilePhone), new SqlParameter("@SessionID", SessionID), new SqlParameter("@IsAlipayCharge", IsAlipayCharge),
                    new SqlParameter("@DBID", DBID), new SqlParameter("@CustomerEmail", CustomerEmail), new SqlParameter("@YFPDM", YFPDM),
                    new SqlParameter("@YFPHM", YFPHM), new SqlParameter("@YFPID", YFPID), new SqlParameter("@CHYY", CHYY), new SqlParameter("@BillType", nBillType)
                });

            // The lines are read back from the table, so the result includes the stored tax
            // columns, ordered by row ID.
            DataTable dtLines = new DataTable();
            DataSource.Query("SELECT * FROM Wygl_Charge_DZFPBillDetail WHERE FPQQLSH=@FPQQLSH ORDER BY ID", new[] { new SqlParameter("@FPQQLSH", FPQQLSH) }, dtLines);
            return dtLines;
        }
    }
}
