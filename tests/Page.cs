using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using COSystemLib.Ado;

namespace WyglClass.Tests
{
    /// <summary>
    /// What the web host does before a page calls WyglClass: a signed-in session, and the tests' own rows.
    /// </summary>
    public abstract class Page
    {
        protected Page()
        {
            SignIn(7, "");
            Sql("TRUNCATE SH_StoreHouseBill, SH_StoreHouseBillDetail, SH_StoreHouse, System_Users, System_Department, System_ParamValue, "
                + "Wygl_Charge_SysSubject, Wygl_Charge_Payment, Wygl_Charge_PrePayment, Wygl_Charge_DZFPBill, Wygl_Charge_DZFPBillDetail, "
                + "BPMDB.BPMInstTasks, BPMDB.BPMInstProcSteps");
        }

        protected static void SignIn(long userId, string manageDepartmentsId)
        {
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserID"] = userId;
            context.Session["ManageDepartmentsID"] = manageDepartmentsId;
            HttpContext.Current = context;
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
