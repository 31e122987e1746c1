/*
 * Tests StoreHouseBill's bill lists on three seeded bills. It checks the names joined in from
 * storehouses, users, departments and system parameters, the department filter read from the
 * session, paging with a total count, and workflow state. The constructor seeds RK001 (type 1,
 * storehouse 1, department 10), CK002 (type 2, created by user 7) and LY003 (type 3), plus two
 * detail lines of RK001.
 */
using System.Data;
using System.Linq;
using WyglClass.Example;
using WyglClass.StoreHouse;
using Xunit;

namespace WyglClass.Tests
{
    public class StoreHouseBillTests : Page
    {
        public StoreHouseBillTests()
        {
            Sql(@"INSERT INTO System_Department VALUES (10,'物业部','公司/物业部'),(20,'工程部','公司/工程部');
INSERT INTO System_Users VALUES (7,'张三','zs'),(8,'李四','ls');
INSERT INTO SH_StoreHouse VALUES (1,'K1','一号库',10,7),(2,'K2','二号库',20,8);
INSERT INTO System_ParamValue VALUES (30350005,1,1,'入库单');
INSERT INTO SH_StoreHouseBill (ID,BillNo,BillType,StoreHouseID,InOutOpdate,CreateUserID,IsSettlement,PurveyCompanyName,ReviewerIDs,TaskID)
    VALUES (101,'RK001',1,1,'2026-01-01',8,1,'供应商甲','7,8',500);
INSERT INTO SH_StoreHouseBill (ID,BillNo,BillType,StoreHouseID,InOutOpdate,CreateUserID,ApplyBillID,DrawDepartmentID)
    VALUES (102,'CK002',2,2,'2026-01-02',7,103,10);
INSERT INTO SH_StoreHouseBill (ID,BillNo,BillType,StoreHouseID,InOutOpdate,CreateUserID) VALUES (103,'LY003',3,2,'2026-01-03',8);
INSERT INTO SH_StoreHouseBillDetail VALUES (1,101,NULL,5.5,NULL),(2,101,NULL,4.5,'李四');");
        }

        private static string[] BillNos(DataTable bills)
        {
            return bills.Rows.Cast<DataRow>().Select(row => row["BillNo"].ToString()).ToArray();
        }

        /// <summary>
        /// A page's rows in BillNo order: the paged SQL numbers the rows newest first but leaves their order to the server.
        /// </summary>
        private static string[] PageBillNos(DataSet page)
        {
            return BillNos(page.Tables[0]).OrderBy(billNo => billNo).ToArray();
        }

        [Fact]
        public void Query_ListsBillsWithTheirNames()
        {
            DataRow bill = Assert.Single(new StoreHouseBill().Query(" AND a.BillNo='RK001'").Rows.Cast<DataRow>());
            Assert.Equal("一号库", bill["StoreHouseName"]);
            Assert.Equal("入库单", bill["BillTypeName"]);
            // ReviewerIDs '7,8' become both users' names joined by a comma. Balance 10 is RK001's
            // detail amounts 5.5 + 4.5.
            Assert.Equal("张三,李四", bill["ReviewerName"]);
            Assert.Equal("李四", bill["ConfirmUserName"]);
            Assert.Equal(10m, bill["Balance"]);
        }

        [Fact]
        public void QueryApplyBillList_ListsRequisitionBills()
        {
            DataSet set = new StoreHouseBill().QueryApplyBillList(" AND a.BillType=3", 1, 20);
            Assert.Equal(new[] { "LY003" }, BillNos(set.Tables[0]));
            // The total count comes back as a long, as PostgreSQL's count gives a bigint.
            Assert.Equal(1L, set.Tables[1].Rows[0][0]);
        }

        [Fact]
        public void QueryBuyInBillList_ListsPurchaseInBills()
        {
            DataRow bill = Assert.Single(new StoreHouseBill().QueryBuyInBillList(" AND a.BillType=1", 1, 20).Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("供应商甲", bill["CompanyName"]);
            // SimpDeparmetName is the name of department 10, to which RK001's storehouse 1
            // belongs.
            Assert.Equal("物业部", bill["SimpDeparmetName"]);
        }

        [Fact]
        public void QueryInBillList_GivesSettlementAndTheSummedBalanceOnAPage()
        {
            DataRow bill = Assert.Single(new StoreHouseBill().QueryInBillList(" AND a.BillType=1", 1, 20).Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("部分决算", bill["IsSettlement"]);
            Assert.Equal(10m, bill["SumBalance"]);
        }

        [Fact]
        public void QueryOutBillListPage_GivesTheRequisitionBillNo()
        {
            DataRow bill = Assert.Single(new StoreHouseBill().QueryOutBillListPage(" AND a.BillType=2", 1, 20).Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("LY003", bill["ApplyBillNo"]);
            // ApplyBillID 103 leads to LY003. The drawing department appears as its full path, not
            // its short name.
            Assert.Equal("公司/物业部", bill["DrawDepartmentName"]);
        }

        [Fact]
        public void PermissionFilter_KeepsTheManagedDepartmentsAndTheUsersOwnBills()
        {
            // For user 7 managing department 10, RK001 lies in department 10's storehouse and
            // CK002 is user 7's own. LY003 is neither, so every paged list drops it.
            Program.SignIn(7, "10");
            StoreHouseBill bills = new StoreHouseBill();
            foreach (DataSet set in new[] { bills.Query("", 0, 1, 20), bills.QueryApplyBillList("", 1, 20), bills.QueryBuyInBillList("", 1, 20),
                bills.QueryInBillList("", 1, 20), bills.QueryOutBillListPage("", 1, 20) })
            {
                Assert.Equal(new[] { "CK002", "RK001" }, PageBillNos(set));
            }
            // With second argument 1, Query returns all three bills despite the filter. After
            // signing in with no departments, nothing is filtered.
            Assert.Equal(3, bills.Query("", 1).Rows.Count);
            Program.SignIn(7, "");
            Assert.Equal(3, bills.Query("").Rows.Count);
        }

        [Fact]
        public void Paging_GivesThePageAndTheTotalCount()
        {
            // Of three bills this page holds CK002 and RK001, while the count still gives all 3.
            DataSet page = new StoreHouseBill().Query("", 1, 2, 3);
            Assert.Equal(new[] { "CK002", "RK001" }, PageBillNos(page));
            Assert.Equal(3L, page.Tables[1].Rows[0][0]);
            // Zeros for page and size return every bill, newest first, with the same total.
            DataSet all = new StoreHouseBill().QueryInBillList("", 0, 0);
            Assert.Equal(new[] { "LY003", "CK002", "RK001" }, BillNos(all.Tables[0]));
            Assert.Equal(3L, all.Tables[1].Rows[0][0]);
        }

        [Fact]
        public void Workflow_GivesTheFirstStepsStateOnlyWhenInUse()
        {
            // RK001 points to task 500. Step 1 is inserted after step 2, so the check shows that
            // the lowest step id is taken, not the last row inserted.
            Sql("INSERT INTO BPMDB.BPMInstTasks VALUES (500,'Running'); INSERT INTO BPMDB.BPMInstProcSteps VALUES (2,500,'Reject'),(1,500,'Agree')");
            DataRow bill = new StoreHouseBill().Query(" AND a.BillNo='RK001'").Rows[0];
            // Without a System_ParamValue row 100801/1, both workflow columns are empty even
            // though task 500 exists.
            Assert.Equal("", bill["TaskState"]);
            Assert.Equal("", bill["TaskSelAction"]);
            // Once that row exists, both Query and QueryInBillList give task 500's state and step
            // 1's action.
            Sql("INSERT INTO System_ParamValue VALUES (100801,1,1,'')");
            StoreHouseBill bills = new StoreHouseBill();
            foreach (DataRow row in new[] { bills.Query(" AND a.BillNo='RK001'").Rows[0], bills.QueryInBillList(" AND a.BillNo='RK001'", 1, 20).Tables[0].Rows[0] })
            {
                Assert.Equal("Running", row["TaskState"]);
                Assert.Equal("Agree", row["TaskSelAction"]);
            }
        }
    }
}
