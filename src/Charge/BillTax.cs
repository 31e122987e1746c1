using System.Data;
using BarCodeImageGenerator;
using Utility;
using WyglClass.DESDZFP;
using WyglClass.SOFAtl_proxy;
using System.ServiceModel;
using WyglClass.InterfaceInvoices;
using ThoughtWorks.QRCode.Codec;

namespace WyglClass.Charge
{
    public partial class BillTax
    {
        /// <summary>
        /// Overload for callers that don't supply the extra invoice details. It forwards every
        /// argument unchanged and fixes the rest, so the full overload alone decides validation and
        /// the returned table.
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
            // The three empty strings, 0L and the trailing empty string fill parameters of the
            // full overload in fixed positional order. Inserting or reordering a parameter there
            // silently shifts these defaults onto the wrong arguments.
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
    }
}
