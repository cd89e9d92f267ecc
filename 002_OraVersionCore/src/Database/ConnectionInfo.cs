/*
 * Wraps an ODP.NET connection string, returning it unchanged for ADO.NET use and rebuilding it as
 * a SQL*Plus logon string.
 */
using Oracle.DataAccess.Client;

namespace OraVersion.Core.Database
{
    internal class ConnectionInfo : IConnectionInfo
    {
        private OracleConnectionStringBuilder connectInfo;

        public string ConnectionString
        {
            get { return connectInfo.ConnectionString; }
        }

        public string SqlPlusConnectionString
        {
            get
            {
                string result = string.Empty;

                // A user of "/" carries no password and gives "/@db"; user app, password pw, data
                // source db and privilege SYSDBA give "app/pw@db as SYSDBA".
                if (connectInfo.UserID == "/")
                {
                    result = "/@";
                }
                else
                {
                    result = connectInfo.UserID + "/" + connectInfo.Password + "@";
                }

                result += connectInfo.DataSource + (string.IsNullOrEmpty(connectInfo.DBAPrivilege) ? string.Empty : " as " + connectInfo.DBAPrivilege);

                return result;
            }
        }

        public ConnectionInfo(string connectInfo)
        {
            this.connectInfo = new OracleConnectionStringBuilder(connectInfo);
        }
    }
}
