/*
 * Exposes two read-only connection strings, one of them for the SQL*Plus connection.
 */
namespace OraVersion.Core.Database
{
    internal interface IConnectionInfo
    {
        string ConnectionString { get; }

        string SqlPlusConnectionString { get; }
    }
}
