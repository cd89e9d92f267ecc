// Stand-in for Oracle's data provider (Oracle.DataAccess.Client): only the members that OraVersion
// calls. See README.md.
using System;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    /// <summary>A database error, with its message in Oracle's "ORA-nnnnn: text" form.</summary>
    public sealed class OracleException : Exception
    {
        /// <summary>SQLite messages and the Oracle errors that stand for them.</summary>
        private static readonly Tuple<string, int, string>[] sqliteErrors =
        {
            Tuple.Create("no such table", 942, "table or view does not exist"),
            Tuple.Create("already exists", 955, "name is already used by an existing object"),
            Tuple.Create("UNIQUE constraint failed", 1, "unique constraint violated"),
            Tuple.Create("NOT NULL constraint failed", 1400, "cannot insert NULL"),
            Tuple.Create("no such column", 904, "invalid identifier"),
        };

        public int Number { get; private set; }

        internal OracleException(int number, string message)
            : base(string.Format("ORA-{0:00000}: {1}", number, message))
        {
            Number = number;
        }

        internal static OracleException From(SqliteException e)
        {
            // An error that a stand-in function raised comes back inside SQLite's message.
            Match raised = Regex.Match(e.Message, @"ORA-(\d+): (.*)'\.$");
            if (raised.Success)
            {
                return new OracleException(int.Parse(raised.Groups[1].Value), raised.Groups[2].Value);
            }
            foreach (Tuple<string, int, string> error in sqliteErrors)
            {
                if (e.Message.Contains(error.Item1))
                {
                    return new OracleException(error.Item2, error.Item3);
                }
            }
            return new OracleException(900, "invalid SQL statement: " + e.Message);
        }
    }
}
