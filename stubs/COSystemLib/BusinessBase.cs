// Stand-in for the maker's COSystemLib.Base.BusinessBase: a business class bound to its table, with a DataSource.
using COSystemLib.Ado;

namespace COSystemLib.Base
{
    public class BusinessBase
    {
        /// <param name="tableName">the business table; nothing that WyglClass calls here reads it</param>
        public BusinessBase(string tableName)
        {
            DataSource = new DataSource();
        }

        protected DataSource DataSource { get; }
    }
}
