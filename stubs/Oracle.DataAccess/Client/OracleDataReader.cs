// Stand-in for Oracle's data provider (Oracle.DataAccess.Client): only the members that OraVersion
// calls. See README.md.
using System;
using Microsoft.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    /// <summary>Reads the rows of a query; a column is read by its name, case ignored.</summary>
    public sealed class OracleDataReader : IDisposable
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader reader;

        internal OracleDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            this.command = command;
            this.reader = reader;
        }

        public object this[string name]
        {
            get { return reader[name]; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Dispose();
            command.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
