/*
 * Manages one OracleConnection per connector. Connect builds and opens it from the connection
 * info's string, subclasses use the protected conn after AssertConnected, and Disconnect or
 * Dispose release it so that a later Connect can open a fresh one.
 */
using System;
using Oracle.DataAccess.Client;

namespace OraVersion.Core.Database
{
    /// <summary>
    /// Holds the data provider connection that a connector opens on Connect and closes on
    /// Disconnect or Dispose.
    /// </summary>
    internal abstract class DatabaseConnectorBase : IDatabaseConnectorBase
    {
        private readonly IConnectionInfo connectionInfo;

        protected OracleConnection conn;

        public bool Connected
        {
            // Reports only whether a connection object is held, not whether the database session
            // behind it is still alive.
            get { return conn != null; }
        }

        protected DatabaseConnectorBase(IConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            this.connectionInfo = connectionInfo;
        }

        public void Connect()
        {
            if (!Connected)
            {
                OracleConnection connection = new OracleConnection(connectionInfo.ConnectionString);
                // Open runs before the field is set, so a failed logon throws and leaves the
                // connector unconnected instead of holding an unopened connection.
                connection.Open();
                conn = connection;
            }
        }

        public virtual void Disconnect()
        {
            if (conn != null)
            {
                conn.Dispose();
                conn = null;
            }
        }

        protected void AssertConnected()
        {
            if (!Connected)
            {
                throw new InvalidOperationException("The connector is not connected to the database");
            }
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
