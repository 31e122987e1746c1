// Stand-in for the maker's COSystemLib helpers that WyglClass calls: PublicFuction, SystemParamValue and BPMDBSetting.
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Base;

namespace COSystemLib
{
    public static class PublicFuction
    {
        public static string CNullToStr(object value)
        {
            return value == null ? "" : value.ToString();
        }
    }

    /// <summary>
    /// System parameters, one row of System_ParamValue per ParamTypeID and ParamValueID.
    /// </summary>
    public class SystemParamValue : BusinessBase
    {
        public SystemParamValue()
            : base("System_ParamValue")
        {
        }

        public string getParamValue(string paramTypeId, string paramValueId)
        {
            DataTable dt = new DataTable();
            DataSource.Query("SELECT ParamValue FROM System_ParamValue WHERE ParamTypeID=CAST(@ParamTypeID AS BIGINT) AND ParamValueID=CAST(@ParamValueID AS INT)",
                new[] { new SqlParameter("@ParamTypeID", paramTypeId), new SqlParameter("@ParamValueID", paramValueId) }, dt);
            return dt.Rows.Count == 0 ? "" : PublicFuction.CNullToStr(dt.Rows[0][0]);
        }
    }
}

namespace COSystemLib.BPMWorkFlow
{
    public static class BPMDBSetting
    {
        /// <summary>
        /// The workflow database (here a PostgreSQL schema), set by WYGL_BPMDB.
        /// </summary>
        public static string DBName
        {
            get { return Environment.GetEnvironmentVariable("WYGL_BPMDB") ?? "BPMDB"; }
        }
    }
}
