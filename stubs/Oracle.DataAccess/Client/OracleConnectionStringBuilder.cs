// Stand-in for Oracle's data provider (Oracle.DataAccess.Client): only the members that OraVersion
// calls. See README.md.
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Reads "User Id=..;Password=..;Data Source=..;DBA Privilege=.." connection strings; keys
    /// ignore case.
    /// </summary>
    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string UserID
        {
            get { return Get("User Id"); }
        }

        public string Password
        {
            get { return Get("Password"); }
        }

        /// <summary>For the stand-in, the folder that holds one SQLite file per schema.</summary>
        public string DataSource
        {
            get { return Get("Data Source"); }
        }

        public string DBAPrivilege
        {
            get { return Get("DBA Privilege"); }
        }

        private string Get(string key)
        {
            object value;
            return TryGetValue(key, out value) ? (string)value : string.Empty;
        }
    }
}
