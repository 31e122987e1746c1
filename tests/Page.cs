using System.Data;
using COSystemLib.Ado;
using WyglClass.Example;

namespace WyglClass.Tests
{
    /// <summary>
    /// What the web host does before a page calls WyglClass: a signed-in session, and the tests' own rows.
    /// </summary>
    public abstract class Page
    {
        protected Page()
        {
            Program.SignIn(7, "");
            Sql("TRUNCATE SH_StoreHouseBill, SH_StoreHouseBillDetail, SH_StoreHouse, System_Users, System_Department, System_ParamValue, "
                + "Wygl_Charge_SysSubject, Wygl_Charge_Payment, Wygl_Charge_PrePayment, Wygl_Charge_DZFPBill, Wygl_Charge_DZFPBillDetail, "
                + "BPMDB.BPMInstTasks, BPMDB.BPMInstProcSteps");
        }

        protected static void Sql(string sql)
        {
            new DataSource().Execute(sql, null);
        }

        protected static DataTable Rows(string sql)
        {
            DataTable table = new DataTable();
            new DataSource().Query(sql, null, table);
            return table;
        }
    }
}
