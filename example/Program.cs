/*
 * Runs WyglClass's bill and invoice jobs from the command line. Main first puts the user and the
 * departments they manage into a session that SignIn builds. It then prints the first page of five
 * bill lists. Finally it saves an invoice entry for the given customer and charge payments, and
 * prints either the entry's lines or the message that explains a refusal.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using WyglClass.Charge;
using WyglClass.StoreHouse;

namespace WyglClass.Example
{
    /// <summary>
    /// Does the web host's part, then runs WyglClass's jobs as its pages do:
    /// WyglClass.Example UserID ManageDepartmentsID CustomerName ChargePaymentIDs
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A wrong argument count gives exit code 2 and the usage line on standard error,
            // before any session or query work is done.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: WyglClass.Example UserID ManageDepartmentsID CustomerName ChargePaymentIDs");
                return 2;
            }
            SignIn(long.Parse(args[0]), args[1]);

            StoreHouseBill bills = new StoreHouseBill();
            Print("Query", bills.Query("", 0, 1, 20));
            Print("QueryApplyBillList", bills.QueryApplyBillList("", 1, 20));
            Print("QueryBuyInBillList", bills.QueryBuyInBillList("", 1, 20));
            Print("QueryInBillList", bills.QueryInBillList("", 1, 20));
            Print("QueryOutBillListPage", bills.QueryOutBillListPage("", 1, 20));

            string message;
            // A fresh 32-hex-digit GUID is the first argument on every run, so a repeated run does
            // not reuse one already saved. CustomerName and ChargePaymentIDs come from the command
            // line, and every other field stays empty or zero.
            DataTable lines = new BillTax().DZFPBillInputSave(Guid.NewGuid().ToString("N"), args[2], "", "", "", "", args[3], "",
                "", "", "", "", "", 0, 0, out message);
            // A null table means the save was refused and message says why; Main returns 0 either
            // way.
            if (lines == null)
            {
                Console.WriteLine(message);
            }
            else
            {
                foreach (DataRow line in lines.Rows)
                {
                    Console.WriteLine("{0}\t{1}\t{2}\t{3}", line["SubjectName"], line["Amount"], line["TaxRate"], line["Tax"]);
                }
            }
            return 0;
        }

        /// <summary>
        /// What the web application does after sign-in: the request's session holds the user and the departments they manage.
        /// </summary>
        public static void SignIn(long userId, string manageDepartmentsId)
        {
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            // The in-process session gets a new id and a 20-minute timeout, and is attached before
            // HttpContext.Current is set, so code that reads the current context finds the session
            // already filled.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserID"] = userId;
            context.Session["ManageDepartmentsID"] = manageDepartmentsId;
            HttpContext.Current = context;
        }

        private static void Print(string name, DataSet list)
        {
            // Cell [0][0] of the second table is the total count; the first table's rows are the
            // page of bills.
            Console.WriteLine("{0}: {1}", name, list.Tables[1].Rows[0][0]);
            foreach (DataRow bill in list.Tables[0].Rows)
            {
                Console.WriteLine("  " + bill["BillNo"]);
            }
        }
    }
}
