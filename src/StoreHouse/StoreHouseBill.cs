/*
 * Builds and runs SQL Server list queries over stock bills in SH_StoreHouseBill, joining lookup
 * tables for storehouse, user, department, subject and related business names. Each public list
 * method follows the same pipeline. It assembles a SELECT DISTINCT with left joins, adds a
 * department-scope WHERE from the session's ManageDepartmentsID, and appends the caller's strWhere
 * text verbatim. It then wraps the result as a ROW_NUMBER page or a plain ordered list, followed
 * by a COUNT. The returned DataSet holds the rows in Tables[0] and the total in Tables[1]. The
 * simpler Query overloads chain down to the four-argument Query with paging turned off and keep
 * only Tables[0].
 */
using System;
using System.Linq;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using COSystemLib.Ado;
using System.Web.UI;

namespace WyglClass.StoreHouse
{
    public partial class StoreHouseBill : BusinessBase
    {
        /// <summary>
        /// Passes the table name SH_StoreHouseBill to the BusinessBase constructor.
        /// </summary>
        public StoreHouseBill()
            : base("SH_StoreHouseBill")
        {

        }

        /// <summary>
        /// 查找用户管理的部门ID
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        private string QueryUserManageDepartmentsID(string UserID)
        {
            // Parsing into a long means only digits reach the SQL text. A value such as "abc"
            // returns the two-quote text '' instead of reaching the database.
            long userIdValue;
            if (!long.TryParse(UserID, out userIdValue))
            {
                return "''";
            }
            // The parsed long is formatted back into the SQL, so input "0042" is sent as 42.
            string strSql = "SELECT * FROM System_UserPermission   with (nolock) WHERE UserID=" + userIdValue;
            DataTable dtUserPer = new DataTable();
            // A null parameter collection is passed because the ID is already inlined into the
            // statement text.
            DataSource.Query(strSql, null, dtUserPer);

            // Exactly one permission row is required; both zero rows and duplicate rows fall
            // through to the two-quote fallback.
            if (dtUserPer.Rows.Count == 1)
            {
                // If the column holds DBNull, ToString yields an empty string rather than the ''
                // fallback.
                return dtUserPer.Rows[0]["ManageDepartmentsID"].ToString();
               
            }
            else
            {
                return "''";
            }

        }

        #region 入库单-出库单-领用单相关
        /// <summary>
        /// 根据条件查询
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataTable Query(string strWhere)
        {
            // Type 0 selects the session-scoped path in the overload below.
            return Query(strWhere, 0);
        }


        /// <summary>
        /// 根据条件查询
        /// </summary>
        /// <param name="strWhere"></param>
        /// <param name="Type">类型 0:有权限；1:无权限</param>
        /// <returns></returns>
        public DataTable Query(string strWhere, int Type)
        {
            // Start and end of 0 select the unpaged branch, so every matching bill is returned;
            // the count table in Tables[1] is dropped.
            return Query(strWhere, Type, 0, 0).Tables[0];
        }

        /// <summary>
        /// 查询所有入领退单据列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <param name="Type"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        public DataSet Query(string strWhere, int Type, int startIndex, int endIndex)
        {
            //判断是否使用流程
            string prvValue = new SystemParamValue().getParamValue("100801", "1");
            // DISTINCT is needed because joining the detail table l and material m repeats a bill
            // once per detail line, and no l or m column is selected. ReviewerName splits the
            // comma list in ReviewerIDs, builds ",name1,name2" with FOR XML PATH, and STUFF
            // removes the first character. For example, IDs "3,7" whose users are A and B give
            // "A,B". An IsCheck value of null or anything outside '1', '2' and '3' maps to the
            // unchecked text. The trailing comma is required because the workflow columns follow.
            string strSql = " SELECT DISTINCT a.*,c.SHManageUserID,'' SHManageUserName,'' as SHManageAccount,para.[ParamValueName] AS BillTypeName,b.BillNo as ApplyBuyBillNo,mbb.BillNo as MaterialBuyBillNo,c.StoreHouseName, d.StoreHouseCode as InStoreHouseCode,d.StoreHouseName as InStoreHouseName,e.SubjectName as BusinessName,sd.AncestorName as DrawDepartmentName,share.AncestorName AS ShareDeptName,  f.UserName as InOutUserName,case when g.UserName is null then a.DrawUName else g.UserName end as DrawUserName,a.PurveyCompanyName CompanyName,g.Account as DrawUserAccount, j.UserName as UpdateUserName,k.UserName as CheckUserName,n.UserName as LossCheckUserName,sd2.DepartmentName RelateDepartmentName,  Q.ServicesID,P.BusinessID, Qwb.PlanID WbPlanID,Insd.DepartmentName as PutInHouseDepartmentName, cos.AncestorName as CostDeparmetName,sd3.DepartmentName as SimpDeparmetName,  CASE WHEN a.IsCheck='1' then '已审核' WHEN a.IsCheck='2' then '审核中' WHEN a.IsCheck='3' then '拒绝' else '未审核' end IsCheckDes,  CASE WHEN a.IsConfirm='1' then '已确认' else '未确认' end ConfirmStatus,  case when (LEN(RTRIM(ltrim(a.ReviewerIDs)))>0) then  STUFF((SELECT ','+ CAST(UserName AS VARCHAR(50)) FROM (select UserName from System_Users with (nolock) where UserID in(SELECT * FROM dbo.f_splitstr(a.ReviewerIDs,',')) ) a FOR XML PATH('')),1,1,'')   else '' end  as ReviewerName,shb.Balance, ";
            //判断是否使用了流程，未使用流程，任务状态字段为空
            if (prvValue == "1")
            {
                // With the parameter at "1", TaskState and TaskSelAction are read from
                // BPMInstTasks and BPMInstProcSteps in the database named by BPMDBSetting.DBName,
                // using three-part DB..table names. top(1) with ORDER BY StepID takes the first
                // step row. The SQL CASE also re-reads the same parameter, so a bill gets a value
                // only if both checks see '1' and its TaskID is above 0. A TaskID that is null or
                // 0 gives ''.
                strSql += " CASE WHEN ISNULL(a.TaskID,0)>0 and (select ParamValue from System_ParamValue where ParamTypeID=100801 and ParamValueID=1)='1' then (select top(1) t.State from  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstTasks t left join  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstProcSteps s  on s.TaskID=t.TaskID where t.TaskID=a.TaskID order by StepID)   else ''  end as TaskState ,  CASE WHEN ISNULL(a.TaskID,0)>0 and (select ParamValue from System_ParamValue where ParamTypeID=100801 and ParamValueID=1)='1' then (select top(1) s.SelAction from  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstTasks t left join  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstProcSteps s  on s.TaskID=t.TaskID where t.TaskID=a.TaskID order by StepID)   else ''  end as TaskSelAction , ";
            }
            else
            {
                // Constant '' columns keep the result shape identical whichever branch runs, so
                // readers of TaskState and TaskSelAction never miss the column.
                strSql += " '' as TaskState,'' as TaskSelAction,";
            }
            // Two grouped subqueries add one value per bill without multiplying rows. cf takes the
            // MAX of the non-null ConfirmUserName values, and shb sums the detail Balance. P/Q
            // link SR_Services through the reference table, and Pwb/Qwb link
            // Wygl_Equip_Maintenance. para2 compares against ISNULL(a.MaterialApplyClassify,1), so
            // a null classify gets the name stored for value 1. The closing "\n" starts the
            // permission clause on a fresh line.
            strSql += " cf.ConfirmUserName, para2.ParamValueName as  MaterialApplyClassifyName  FROM SH_StoreHouseBill a with (nolock)  LEFT JOIN SH_MaterialApplyBuyBill b  with (nolock) ON a.BuyBillID=b.ID  LEFT JOIN SH_StoreHouse c with (nolock) ON a.StoreHouseID=c.ID  LEFT JOIN SH_StoreHouse d with (nolock) ON a.InStoreHouseID=d.ID  LEFT JOIN Wygl_Charge_SysSubject e with (nolock) ON a.BusinessFlag=e.SubjectCode  LEFT JOIN System_Users f with (nolock) ON a.InOutUserID=f.UserID  LEFT JOIN System_Users g with (nolock) ON a.DrawUserID=g.UserID  LEFT JOIN System_Department sd with (nolock) ON a.DrawDepartmentID=sd.DepartmentID  LEFT JOIN System_Department share with (nolock) ON a.ShareDeptID=share.DepartmentID  LEFT JOIN System_Department sd2 with (nolock) ON a.RelateDepartmentID=sd2.DepartmentID  LEFT JOIN System_Department Insd with (nolock) ON a.PutInHouseDepartmentID=Insd.DepartmentID  LEFT JOIN CRM_PurveyCompany h with (nolock) ON a.PurveyID=h.ID  LEFT JOIN System_Users i with (nolock) ON a.CreateUserID=i.UserID  LEFT JOIN System_Users j with (nolock) ON a.UpdateUserID=j.UserID  LEFT JOIN System_Users k with (nolock) ON a.CheckUserID=k.UserID  LEFT JOIN SH_StoreHouseBillDetail l with (nolock) ON a.ID=l.StoreHouseBillID  LEFT JOIN SH_Material m with (nolock) ON l.MaterialID=m.ID " +
                        " LEFT JOIN System_Users n with (nolock) ON a.LossCheckUserID=n.UserID " +
                        " LEFT JOIN [Wygl_Charge_Business_RefDetail] P  with (nolock) ON A.ID=P.ReferID AND P.BusinessTableName='SR_Services' AND P.ReferTableName='SH_StoreHouseBill' " +
                        " LEFT JOIN [SR_Services] Q with (nolock) ON P.BusinessID=Q.ID " +
                        " LEFT JOIN System_Department cos with (nolock) ON a.CostDeparmetID=cos.DepartmentID  "
                        + " LEFT JOIN [System_ParamValue] para ON (a.BillType=para.ParamValue AND para.ParamTypeID=30350005)"
                        + " LEFT JOIN SH_MaterialBuyBill mbb with (nolock) ON a.MaterialBuyBillID=mbb.ID "
                        + " LEFT JOIN System_Department sd3 with (nolock) ON c.DepartmentID=sd3.DepartmentID "
                        + " LEFT JOIN System_ParamValue para2 ON ISNULL(a.MaterialApplyClassify,1)=para2.ParamValue AND para2.ParamTypeID=30502023001"
                        //新增维保计划关联
                        + " LEFT JOIN [Wygl_Charge_Business_RefDetail] Pwb  with (nolock) ON A.ID=Pwb.ReferID AND Pwb.BusinessTableName='Wygl_Equip_Maintenance' AND Pwb.ReferTableName='SH_StoreHouseBill' "
                        //单据确认人姓名
                        + " LEFT JOIN (SELECT StoreHouseBillID,MAX(ConfirmUserName) AS ConfirmUserName FROM SH_StoreHouseBillDetail WITH(NOLOCK) WHERE ConfirmUserName IS NOT null GROUP BY StoreHouseBillID)  cf ON a.ID=cf.StoreHouseBillID "
                        //余额（退库单返回）
                        + " LEFT JOIN (SELECT StoreHouseBillID,SUM(Balance) Balance FROM SH_StoreHouseBillDetail GROUP BY StoreHouseBillID) shb ON shb.StoreHouseBillID=a.ID "
                        + " LEFT JOIN [Wygl_Equip_Maintenance] Qwb with (nolock) ON Pwb.BusinessID=Qwb.PlanID \n";


            //判断查询类型  0:有权限
            if (Type == 0)
            {
                //获取权限信息 [UserID]
                string ManageDepartmentsID = PublicFuction.CNullToStr(HttpContext.Current.Session["ManageDepartmentsID"]);

                // The department list is embedded as a SQL string literal, so each single quote is
                // doubled. f_splitstr turns the comma list into rows of F1, and the left join
                // matches the storehouse's department. A bill is kept if that department is in the
                // list or the current user created it. For example, with list "5,9", a store in
                // department 9 gets F1 = '9' and is kept. A store in department 3 gets a null F1,
                // so LEN is null and the bill is kept only through CreateUserID.
                if (!string.IsNullOrEmpty(ManageDepartmentsID))
                {
                    //查询权限
                    strSql += " LEFT JOIN (SELECT F1 FROM dbo.f_splitstr('" + ManageDepartmentsID.Replace("'", "''") + "',',')) split ON split.F1 = c.DepartmentID ";
                    // Session UserID must be present here: a null entry throws on ToString. Its
                    // text is inserted without quotes, as a number.
                    strSql += " WHERE (LEN(split.F1) > 0  OR a.CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + ")";
                }
                else
                {
                    // An empty or missing department list applies no restriction. The constant
                    // WHERE lets strWhere always begin with a connective such as AND.
                    strSql += " Where 1=1 \n";
                }
            }
            else
            {
                //无权限
                strSql += " Where 1=1 \n";
            }

            // strWhere is appended directly with no separator added, so it must carry its own
            // leading space and connective; null adds nothing.
            if (strWhere != null)
            {
                strSql += strWhere;
            }

            #region 分页
            // ROW_NUMBER is applied over the finished query because SQL Server rejects ORDER BY
            // inside a derived table without TOP. Numbering is 1-based and BETWEEN is inclusive,
            // so start 11 and end 20 return ten rows, from the 11th to the 20th newest by
            // InOutOpdate.
            string strDataSQL = string.Format(@"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY t.InOutOpdate DESC) AS RowIndex, t.* FROM ({0})t)tt WHERE tt.RowIndex BETWEEN {1} and {2} 
", strSql, startIndex, endIndex);

            // Counts every row of the filtered, de-duplicated query, ignoring the page bounds.
            // This gives the total available for paging.
            string strCountSQL = string.Format(@"SELECT COUNT(1) FROM ({0}) t ", strSql);

            string strFinalSQL = "";
            // Both bounds must be positive to page. Any zero or negative bound, as in the (0,0)
            // call from the two-argument overload, returns the full list.
            if ((startIndex > 0) && (endIndex > 0))
            {
                // The two SELECTs form one batch, so the DataSet receives two tables: the page in
                // Tables[0] and the count in Tables[1].
                strFinalSQL = strDataSQL + strCountSQL;
            }
            else
            {
                // The unpaged list may order by InOutOpdate under DISTINCT because a.* puts that
                // column in the select list. The count still follows as the second result.
                strFinalSQL = strSql + " Order By A.InOutOpdate DESC \r\n " + strCountSQL;
            }
            #endregion
            System.Data.DataSet ds = new System.Data.DataSet();
            // QueryDataSet runs the whole batch and fills ds with one table per result set.
            DataSource.QueryDataSet(strFinalSQL, null, ds);
            return ds;
        }

        /// <summary>
        /// 查询所有申领单据列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public System.Data.DataSet QueryApplyBillList(string strWhere, int startIndex, int endIndex)
        {
            // Always scoped by the session, since this method has no Type switch, and it has no
            // workflow columns. It selects a fixed set of bill columns plus names for storehouse,
            // departments, drawing user and checker. ReviewerName uses the same STUFF/FOR XML
            // concatenation as Query, and pa resolves a null MaterialApplyClassify as value 1. The
            // joins to l and m add no columns, so DISTINCT folds the repeated detail rows.
            string strSql = " SELECT DISTINCT a.ID,a.BillNo,a.InOutOpdate,a.DrawDepartmentID,a.CostDeparmetID,a.TaskCheckStatus,a.IsCheck,a.CheckDate,a.UpdateDate,a.TaskID,a.FromBillId,a.ManuBillNo,a.MaterialApplyClassify,\r\n                c.StoreHouseName,sd.AncestorName as DrawDepartmentName,cos.AncestorName as CostDeparmetName,\r\n                g.Account as DrawUserAccount,case when g.UserName is null then a.DrawUName else g.UserName end as DrawUserName,k.UserName as CheckUserName,\r\n                Q.ServicesID,P.BusinessID,Qwb.PlanID AS WbPlanID,\r\n                case when (LEN(RTRIM(ltrim(a.ReviewerIDs)))>0) then  STUFF((SELECT ','+ CAST(UserName AS VARCHAR(50)) FROM (select UserName from System_Users with (nolock) where UserID in(SELECT * FROM dbo.f_splitstr(a.ReviewerIDs,',')) ) a FOR XML PATH('')),1,1,'')   else '' end  as ReviewerName,\r\n                pa.ParamValueName as  MaterialApplyClassifyName \r\n                FROM SH_StoreHouseBill a with (nolock) \r\n                LEFT JOIN SH_StoreHouse c with (nolock) ON a.StoreHouseID=c.ID \r\n                LEFT JOIN System_Users g with (nolock) ON a.DrawUserID=g.UserID \r\n                LEFT JOIN System_Department sd with (nolock) ON a.DrawDepartmentID=sd.DepartmentID \r\n                LEFT JOIN System_Department sd2 with (nolock) ON a.RelateDepartmentID=sd2.DepartmentID \r\n                LEFT JOIN System_Users k with (nolock) ON a.CheckUserID=k.UserID \r\n                LEFT JOIN SH_StoreHouseBillDetail l with (nolock) ON a.ID=l.StoreHouseBillID \r\n                LEFT JOIN SH_Material m with (nolock) ON l.MaterialID=m.ID \r\n                LEFT JOIN Wygl_Charge_Business_RefDetail P  with (nolock) ON A.ID=P.ReferID AND P.BusinessTableName='SR_Services' AND P.ReferTableName='SH_StoreHouseBill' \r\n                LEFT JOIN SR_Services Q with (nolock) ON P.BusinessID=Q.ID \r\n                LEFT JOIN System_Department cos with (nolock) ON a.CostDeparmetID=cos.DepartmentID\r\n                LEFT JOIN System_ParamValue pa ON ISNULL(a.MaterialApplyClassify,1)=pa.ParamValue AND pa.ParamTypeID=30502023001\r\n                LEFT JOIN Wygl_Charge_Business_RefDetail Pwb  with (nolock) ON A.ID=Pwb.ReferID AND Pwb.BusinessTableName='Wygl_Equip_Maintenance' AND Pwb.ReferTableName='SH_StoreHouseBill'\r\n                LEFT JOIN Wygl_Equip_Maintenance Qwb with (nolock) ON Pwb.BusinessID=Qwb.PlanID ";

            //获取权限信息 [UserID]
            string ManageDepartmentsID = PublicFuction.CNullToStr(HttpContext.Current.Session["ManageDepartmentsID"]);

            // Same scoping rule as Query: the storehouse's department must be in the session list,
            // or the bill's creator must be the session user.
            if (!string.IsNullOrEmpty(ManageDepartmentsID))
            {
                //查询权限
                strSql += " LEFT JOIN (SELECT F1 FROM dbo.f_splitstr('" + ManageDepartmentsID.Replace("'", "''") + "',',')) split ON split.F1 = c.DepartmentID ";
                // A missing session UserID throws here.
                strSql += " WHERE (LEN(split.F1) > 0  OR a.CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + ")";
            }
            else
            {
                // With no department list, every bill passes before strWhere is applied.
                strSql += " Where 1=1 \n";
            }

            // strWhere goes in unchanged and must start with its own connective and space.
            if (strWhere != null)
            {
                strSql += strWhere;
            }

            #region 分页
            // The page numbers rows by InOutOpdate descending; InOutOpdate must stay in the select
            // list for this outer ORDER BY to resolve.
            string strDataSQL = string.Format(@"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY t.InOutOpdate DESC) AS RowIndex, t.* FROM ({0})t)tt WHERE tt.RowIndex BETWEEN {1} and {2} 
", strSql, startIndex, endIndex);

            string strCountSQL = string.Format(@"SELECT COUNT(1) FROM ({0}) t ", strSql);

            string strFinalSQL = "";
            // Paging happens only when both bounds are above 0; otherwise the full ordered list is
            // followed by the count.
            if ((startIndex > 0) && (endIndex > 0))
            {
                strFinalSQL = strDataSQL + strCountSQL;
            }
            else
            {
                // Without paging, the result is still two tables, because the count statement is
                // appended after the list.
                strFinalSQL = strSql + " Order By A.InOutOpdate DESC \r\n " + strCountSQL;
            }
            #endregion
            System.Data.DataSet ds = new System.Data.DataSet();
            // Tables[0] holds the rows and Tables[1] holds the single count.
            DataSource.QueryDataSet(strFinalSQL, null, ds);
            return ds;
        }

        /// <summary>
        /// 查询所有外购入库单据列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public System.Data.DataSet QueryBuyInBillList(string strWhere, int startIndex, int endIndex)
        {
            // Lists bills with purchase-bill number, subject name and examiner fields. Its
            // department name comes from the storehouse's department (c.DepartmentID), not from a
            // drawing department. It has no workflow columns, and DISTINCT removes the duplicates
            // added by the detail and material joins.
            string strSql = " SELECT DISTINCT a.ID,a.BillNo,a.ManuBillNo,a.InOutOpdate,a.InvoiceNo,a.UpdateDate,a.IsCheck,a.SettlementTaskID,a.PurveyCompanyName AS CompanyName,\r\n                c.StoreHouseName,mbb.BillNo as MaterialBuyBillNo,e.SubjectName as BusinessName,sd.DepartmentName as SimpDeparmetName,a.ExamineUserID,a.ExamineUserName,\r\n                j.UserName as UpdateUserName,f.UserName as InOutUserName\r\n                FROM SH_StoreHouseBill a with (nolock) \r\n                LEFT JOIN SH_StoreHouse c with (nolock) ON a.StoreHouseID=c.ID \r\n                LEFT JOIN Wygl_Charge_SysSubject e with (nolock) ON a.BusinessFlag=e.SubjectCode \r\n                LEFT JOIN System_Users f with (nolock) ON a.InOutUserID=f.UserID \r\n                LEFT JOIN System_Users j with (nolock) ON a.UpdateUserID=j.UserID \r\n                LEFT JOIN SH_StoreHouseBillDetail l with (nolock) ON a.ID=l.StoreHouseBillID \r\n                LEFT JOIN SH_Material m with (nolock) ON l.MaterialID=m.ID \r\n                LEFT JOIN SH_MaterialBuyBill mbb with (nolock) ON a.MaterialBuyBillID=mbb.ID\r\n                LEFT JOIN System_Department sd with (nolock) ON c.DepartmentID=sd.DepartmentID\r\n                ";

            //获取权限信息 [UserID]
            string ManageDepartmentsID = PublicFuction.CNullToStr(HttpContext.Current.Session["ManageDepartmentsID"]);

            // The split list is matched against the storehouse department, as in the other list
            // methods.
            if (!string.IsNullOrEmpty(ManageDepartmentsID))
            {
                //查询权限
                strSql += " LEFT JOIN (SELECT F1 FROM dbo.f_splitstr('" + ManageDepartmentsID.Replace("'", "''") + "',',')) split ON split.F1 = c.DepartmentID ";
                // The session UserID is inlined as a bare number and must be set, or ToString
                // throws.
                strSql += " WHERE (LEN(split.F1) > 0  OR a.CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + ")";
            }
            else
            {
                // The fallback WHERE keeps every bill for callers without a department list.
                strSql += " Where 1=1 \n";
            }

            // The appended filter is raw SQL placed after the WHERE clause.
            if (strWhere != null)
            {
                strSql += strWhere;
            }

            #region 分页
            // Inclusive 1-based bounds: start 1 and end 15 return the newest 15 bills.
            string strDataSQL = string.Format(@"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY t.InOutOpdate DESC) AS RowIndex, t.* FROM ({0})t)tt WHERE tt.RowIndex BETWEEN {1} and {2} 
", strSql, startIndex, endIndex);

            string strCountSQL = string.Format(@"SELECT COUNT(1) FROM ({0}) t ", strSql);

            string strFinalSQL = "";
            // A zero bound on either side switches to the unpaged list plus count.
            if ((startIndex > 0) && (endIndex > 0))
            {
                strFinalSQL = strDataSQL + strCountSQL;
            }
            else
            {
                strFinalSQL = strSql + " Order By A.InOutOpdate DESC \r\n " + strCountSQL;
            }
            #endregion
            System.Data.DataSet ds = new System.Data.DataSet();
            // Runs both statements in one round trip; the count comes back as a one-cell table.
            DataSource.QueryDataSet(strFinalSQL, null, ds);
            return ds;
        }

        /// <summary>
        /// 查询所有领退单据列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public System.Data.DataSet QueryInBillList(string strWhere, int startIndex, int endIndex)
        {
            // This parameter read decides whether the workflow state columns are computed in SQL
            // or filled with ''.
            string prvValue = new SystemParamValue().getParamValue("100801", "1");
            // IsSettlement 1 maps to partial settlement text and 2 to full settlement text; null
            // or any other value maps to not settled. The trailing space and comma lead into the
            // workflow columns.
            string strSql = " SELECT DISTINCT a.ID,a.BillNo,a.ManuBillNo,a.InOutOpdate,case when a.IsSettlement=1 then '部分决算' when a.IsSettlement=2 then '全部决算' else '未决算' end IsSettlement,a.PurveyCompanyName CompanyName,a.InvoiceNo,a.UpdateDate,a.IsCheck,a.CheckDate,a.BusinessFlag,a.TaskID,a.ExamineUserID,a.ExamineUserName,\r\n                 c.StoreHouseName,e.SubjectName as BusinessName,Q.ServicesID,P.BusinessID,\r\n                 j.UserName as UpdateUserName,f.UserName as InOutUserName,k.UserName as CheckUserName, ";
            //判断是否使用了流程，未使用流程，任务状态字段为空
            if (prvValue == "1")
            {
                // Unlike Query, the SQL here does not re-read the parameter; only the C# check
                // above gates these subqueries. A TaskID that is null or 0 still yields ''.
                strSql += " CASE WHEN ISNULL(a.TaskID,0)>0 then (select top(1) t.State from  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstTasks t with (nolock) left join  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstProcSteps s  with (nolock) on s.TaskID=t.TaskID where t.TaskID=a.TaskID order by StepID)   else ''  end as TaskState ,  CASE WHEN ISNULL(a.TaskID,0)>0 then (select top(1) s.SelAction from  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstTasks t with (nolock) left join  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstProcSteps s  with (nolock) on s.TaskID=t.TaskID where t.TaskID=a.TaskID order by StepID)   else ''  end as TaskSelAction  ";
            }
            else
            {
                // No trailing comma is needed because FROM follows immediately.
                strSql += " '' as TaskState,'' as TaskSelAction";
            }
            // The detail and material joins supply no columns, so DISTINCT collapses their
            // repeated rows.
            strSql += " FROM SH_StoreHouseBill a with (nolock) \r\n                 LEFT JOIN SH_StoreHouse c with (nolock) ON a.StoreHouseID=c.ID \r\n                 LEFT JOIN Wygl_Charge_SysSubject e with (nolock) ON a.BusinessFlag=e.SubjectCode \r\n                 LEFT JOIN System_Users f with (nolock) ON a.InOutUserID=f.UserID \r\n                 LEFT JOIN System_Users j with (nolock) ON a.UpdateUserID=j.UserID \r\n                 LEFT JOIN System_Users k with (nolock) ON a.CheckUserID=k.UserID \r\n                 LEFT JOIN SH_StoreHouseBillDetail l with (nolock) ON a.ID=l.StoreHouseBillID \r\n                 LEFT JOIN SH_Material m with (nolock) ON l.MaterialID=m.ID \r\n                 LEFT JOIN Wygl_Charge_Business_RefDetail P  with (nolock) ON A.ID=P.ReferID AND P.BusinessTableName='SR_Services' AND P.ReferTableName='SH_StoreHouseBill' \r\n                 LEFT JOIN SR_Services Q with (nolock) ON P.BusinessID=Q.ID ";

            //获取权限信息 [UserID]
            string ManageDepartmentsID = PublicFuction.CNullToStr(HttpContext.Current.Session["ManageDepartmentsID"]);

            // A bill is kept when its storehouse department is in the split list, or when the
            // session user created it.
            if (!string.IsNullOrEmpty(ManageDepartmentsID))
            {
                //查询权限
                strSql += " LEFT JOIN (SELECT F1 FROM dbo.f_splitstr('" + ManageDepartmentsID.Replace("'", "''") + "',',')) split ON split.F1 = c.DepartmentID ";
                // Requires a non-null session UserID, which is inserted unquoted.
                strSql += " WHERE (LEN(split.F1) > 0  OR a.CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + ")";
            }
            else
            {
                // With no department list, the query is unrestricted except by strWhere.
                strSql += " Where 1=1 \n";
            }

            // A non-null strWhere is concatenated as is, after the WHERE clause.
            if (strWhere != null)
            {
                strSql += strWhere;
            }

            #region 分页
            // Only the paged branch joins a per-bill SUM(Balance) as SumBalance. The join runs
            // after numbering, so the one-row-per-bill aggregate does not change the page. The
            // unpaged branch below returns no SumBalance column.
            string strDataSQL = string.Format(@"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY t.InOutOpdate DESC) AS RowIndex, t.* FROM ({0})t)tt LEFT JOIN (SELECT StoreHouseBillID,SUM(Balance) AS SumBalance FROM  SH_StoreHouseBillDetail GROUP BY StoreHouseBillID) sh ON sh.StoreHouseBillID=tt.ID WHERE tt.RowIndex BETWEEN {1} and {2} 
", strSql, startIndex, endIndex);

            string strCountSQL = string.Format(@"SELECT COUNT(1) FROM ({0}) t ", strSql);

            string strFinalSQL = "";
            // Both bounds must exceed 0 for the page-and-balance form.
            if ((startIndex > 0) && (endIndex > 0))
            {
                strFinalSQL = strDataSQL + strCountSQL;
            }
            else
            {
                // The unpaged list keeps the same descending date order, followed by the total
                // count.
                strFinalSQL = strSql + " Order By A.InOutOpdate DESC \r\n " + strCountSQL;
            }
            #endregion
            System.Data.DataSet ds = new System.Data.DataSet();
            // Tables[0] holds rows and Tables[1] holds the total, as in the other list methods.
            DataSource.QueryDataSet(strFinalSQL, null, ds);
            return ds;
        }

        /// <summary>
        /// 查询所有物品出库单列表（新GridView分页）
        /// </summary>
        /// <param name="strWhere"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        public System.Data.DataSet QueryOutBillListPage(string strWhere, int startIndex, int endIndex)
        {
            // As in QueryInBillList, this parameter only switches whether workflow state columns
            // are computed or returned as ''.
            string prvValue = new SystemParamValue().getParamValue("100801", "1");

            // ApplyBillNo comes from a second alias of SH_StoreHouseBill (sshb), matched through
            // a.ApplyBillID. A bill without an application keeps a null ApplyBillNo because the
            // join is a left join.
            string strSql = "SELECT DISTINCT a.ID,a.BillNo,a.ApplyBillID,a.ManuBillNo,a.RepairOrderNo,a.InOutOpdate,a.UpdateDate,a.CheckDate,a.IsCheck,a.BusinessFlag,a.TaskID,\r\n            c.StoreHouseName,sshb.BillNo AS ApplyBillNo,e.SubjectName as BusinessName,Q.ServicesID,P.BusinessID,a.TaskCheckStatus,\r\n            case when g.UserName is null then a.DrawUName else g.UserName end as DrawUserName,sd.AncestorName as DrawDepartmentName,\r\n            f.UserName as InOutUserName,j.UserName as UpdateUserName,k.UserName as CheckUserName, ";
            //判断是否使用了流程，未使用流程，任务状态字段为空
            if (prvValue == "1")
            {
                // Each workflow subquery returns the first row by StepID for the bill's TaskID,
                // and only when TaskID is above 0.
                strSql += " CASE WHEN ISNULL(a.TaskID,0)>0 then (select top(1) t.State from  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstTasks t with (nolock) left join  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstProcSteps s  with (nolock) on s.TaskID=t.TaskID where t.TaskID=a.TaskID order by StepID)   else ''  end as TaskState ,  CASE WHEN ISNULL(a.TaskID,0)>0 then (select top(1) s.SelAction from  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstTasks t with (nolock) left join  " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + "..BPMInstProcSteps s  with (nolock) on s.TaskID=t.TaskID where t.TaskID=a.TaskID order by StepID)   else ''  end as TaskSelAction ";
            }
            else
            {
                // The constant columns keep the same result shape when the parameter is not "1".
                strSql += " '' as TaskState,'' as TaskSelAction";
            }
            // sshb is joined by ApplyBillID, so the outer bill's own filters and scoping still
            // apply to alias a, not to the linked application.
            strSql += " FROM SH_StoreHouseBill a with (nolock) \r\n             LEFT JOIN SH_StoreHouse c with (nolock) ON a.StoreHouseID=c.ID \r\n             LEFT JOIN Wygl_Charge_SysSubject e with (nolock) ON a.BusinessFlag=e.SubjectCode \r\n             LEFT JOIN System_Users f with (nolock) ON a.InOutUserID=f.UserID \r\n             LEFT JOIN System_Users g with (nolock) ON a.DrawUserID=g.UserID \r\n             LEFT JOIN System_Department sd with (nolock) ON a.DrawDepartmentID=sd.DepartmentID \r\n             LEFT JOIN System_Users j with (nolock) ON a.UpdateUserID=j.UserID \r\n             LEFT JOIN System_Users k with (nolock) ON a.CheckUserID=k.UserID \r\n             LEFT JOIN SH_StoreHouseBillDetail l with (nolock) ON a.ID=l.StoreHouseBillID \r\n             LEFT JOIN SH_Material m with (nolock) ON l.MaterialID=m.ID \r\n             LEFT JOIN Wygl_Charge_Business_RefDetail P  with (nolock) ON A.ID=P.ReferID AND P.BusinessTableName='SR_Services' AND P.ReferTableName='SH_StoreHouseBill' \r\n             LEFT JOIN SR_Services Q with (nolock) ON P.BusinessID=Q.ID \r\n             LEFT JOIN SH_StoreHouseBill sshb with (nolock) ON a.ApplyBillID=sshb.ID ";
                          

            //获取权限信息 [UserID]
            string ManageDepartmentsID = PublicFuction.CNullToStr(HttpContext.Current.Session["ManageDepartmentsID"]);

            // Scoping matches the other lists: storehouse department in the session list, or
            // created by the session user.
            if (!string.IsNullOrEmpty(ManageDepartmentsID))
            {
                //查询权限
                strSql += " LEFT JOIN (SELECT F1 FROM dbo.f_splitstr('" + ManageDepartmentsID.Replace("'", "''") + "',',')) split ON split.F1 = c.DepartmentID ";
                // The session UserID is inlined as a bare number and must be set, or ToString
                // throws.
                strSql += " WHERE (LEN(split.F1) > 0  OR a.CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + ")";
            }
            else
            {
                // This fallback ends with a space instead of a newline; strWhere is appended right
                // after it.
                strSql += " Where 1=1 ";
            }

            // The caller's filter must begin with its own connective, because it follows the WHERE
            // clause directly.
            if (strWhere != null)
            {
                strSql += strWhere;
            }

            #region 分页
            // start 21 and end 40 return rows 21 through 40 of the newest-first order.
            string strDataSQL = string.Format(@"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY t.InOutOpdate DESC) AS RowIndex, t.* FROM ({0})t)tt WHERE tt.RowIndex BETWEEN {1} and {2} 
", strSql, startIndex, endIndex);

            string strCountSQL = string.Format(@"SELECT COUNT(1) FROM ({0}) t ", strSql);

            string strFinalSQL = "";
            // A zero or negative bound returns every matching bill unpaged.
            if ((startIndex > 0) && (endIndex > 0))
            {
                strFinalSQL = strDataSQL + strCountSQL;
            }
            else
            {
                strFinalSQL = strSql + " Order By A.InOutOpdate DESC \r\n " + strCountSQL;
            }
            #endregion
            System.Data.DataSet ds = new System.Data.DataSet();
            // One batch fills both tables: the rows first, then the count.
            DataSource.QueryDataSet(strFinalSQL, null, ds);
            return ds;
        }
        #endregion
    }
}
