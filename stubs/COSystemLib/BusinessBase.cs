// Stand-in for the maker's COSystemLib.Base.BusinessBase: a business class bound to its table, with a DataSource.
using COSystemLib.Ado;

namespace COSystemLib.Base
{
    public class BusinessBase
    {
        public BusinessBase(string tableName)
        {
            TableName = tableName;
            DataSource = new DataSource();
        }

        protected string TableName { get; }

        protected DataSource DataSource { get; }
    }
}
