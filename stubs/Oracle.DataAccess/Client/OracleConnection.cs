// Stand-in for Oracle's data provider and database (Oracle.DataAccess.Client), on SQLite: only the
// members that OraVersion calls. See README.md.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// A session on the folder named by Data Source: each schema is the SQLite file SCHEMA.db
    /// there, the user's own file is the main database and the others are attached under their
    /// names. Stored code lives as source text in each schema's stub$source table, and the data
    /// dictionary views the project reads are made per session.
    /// </summary>
    public sealed class OracleConnection : IDisposable
    {
        private const string SourceTable = "\"stub$source\"";

        private readonly OracleConnectionStringBuilder connectInfo;
        private readonly Dictionary<string, FileStream> locks = new Dictionary<string, FileStream>();
        private string folder;

        internal SqliteConnection Sqlite { get; private set; }

        internal string User { get; private set; }

        /// <summary>Schema name to the name its database is attached under.</summary>
        private Dictionary<string, string> Schemas { get; set; }

        public OracleConnection(string connectionString)
        {
            connectInfo = new OracleConnectionStringBuilder(connectionString);
        }

        public void Open()
        {
            if (string.IsNullOrWhiteSpace(connectInfo.DataSource))
            {
                throw new OracleException(12154, "TNS:could not resolve the connect identifier specified");
            }
            if (string.IsNullOrWhiteSpace(connectInfo.UserID))
            {
                throw new OracleException(1017, "invalid username/password; logon denied");
            }
            folder = Path.GetFullPath(connectInfo.DataSource);
            User = connectInfo.UserID.ToUpperInvariant();
            Directory.CreateDirectory(folder);
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(folder, User + ".db"), Pooling = false }.ToString());
            Sqlite.Open();

            Schemas = new Dictionary<string, string> { { User, "main" } };
            foreach (string file in Directory.GetFiles(folder, "*.db").OrderBy(f => f, StringComparer.Ordinal))
            {
                string schema = Path.GetFileNameWithoutExtension(file).ToUpperInvariant();
                if (!Schemas.ContainsKey(schema))
                {
                    Execute("attach database :file as " + Quote(schema), file);
                    Schemas.Add(schema, Quote(schema));
                }
            }

            foreach (string alias in Schemas.Values)
            {
                Execute("create table if not exists " + alias + "." + SourceTable
                    + " (object_type text, object_name text, text text, primary key (object_type, object_name))");
            }

            // The data dictionary views that the project reads, over every schema of the folder.
            Execute("create temp view dual as select 'X' as dummy");
            Execute("create temp view user_tables as select upper(name) as table_name from main.sqlite_master"
                + " where type = 'table' and name not like 'sqlite%' and name <> 'stub$source'");
            Execute("create temp view all_users as "
                + string.Join(" union all ", Schemas.Keys.Select(s => "select " + Literal(s) + " as username")));
            Execute("create temp view all_objects as " + string.Join(" union all ", Schemas.Select(s =>
                "select " + Literal(s.Key) + " as owner, upper(name) as object_name, upper(type) as object_type from " + s.Value
                + ".sqlite_master where type in ('table', 'index') and sql is not null and name not like 'sqlite%' and name <> 'stub$source'"
                + " union all select " + Literal(s.Key) + ", object_name, object_type from " + s.Value + "." + SourceTable)));

            Sqlite.CreateFunction("decode", (object[] args) => Decode(args));
            Sqlite.CreateFunction("nvl", (object value, object replacement) => IsNull(value) ? replacement : value);
            Sqlite.CreateFunction("dbms_metadata_get_ddl", (string objectType, string name, string schema) =>
            {
                List<string> ddl = GetDdl(objectType, schema, name, null);
                if (ddl.Count == 0)
                {
                    throw new OracleException(31603, string.Format("object \"{0}\" of type {1} not found in schema \"{2}\"", name, objectType, schema));
                }
                return ddl[0];
            });
        }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand(this);
        }

        /// <summary>Ending the session releases the locks it holds, as in Oracle.</summary>
        public void Close()
        {
            foreach (FileStream lockFile in locks.Values)
            {
                lockFile.Dispose();
            }
            locks.Clear();
            if (Sqlite != null)
            {
                Sqlite.Dispose();
                Sqlite = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// dbms_lock.request: a named lock shared by every session on the folder, held as an
        /// exclusive lock file. Returns 0 when granted, 1 on timeout, 4 when already held.
        /// </summary>
        internal int RequestLock(string name, int timeoutSeconds)
        {
            if (locks.ContainsKey(name))
            {
                return 4;
            }

            Stopwatch waited = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    locks.Add(name, new FileStream(Path.Combine(folder, name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None));
                    return 0;
                }
                catch (IOException)
                {
                    if (waited.Elapsed.TotalSeconds >= timeoutSeconds)
                    {
                        return 1;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>dbms_lock.release: 0 when released, 4 when this session does not hold it.</summary>
        internal int ReleaseLock(string name)
        {
            FileStream lockFile;
            if (!locks.TryGetValue(name, out lockFile))
            {
                return 4;
            }

            lockFile.Dispose();
            locks.Remove(name);
            return 0;
        }

        internal string SchemaAlias(string schema)
        {
            string alias;
            if (!Schemas.TryGetValue(schema, out alias))
            {
                throw new OracleException(1918, string.Format("user '{0}' does not exist", schema));
            }
            return alias;
        }

        /// <summary>
        /// The create text of the matching objects of one schema (dbms_metadata type names): a
        /// table or index as SQLite keeps it, stored code as it was created. A null name or base
        /// object name matches any.
        /// </summary>
        internal List<string> GetDdl(string objectType, string schema, string name, string baseObjectName)
        {
            List<string> result = new List<string>();
            string alias;
            if (!Schemas.TryGetValue(schema ?? User, out alias))
            {
                return result;
            }

            using (SqliteCommand command = Sqlite.CreateCommand())
            {
                if (objectType == "TABLE" || objectType == "INDEX")
                {
                    command.CommandText = "select sql from " + alias + ".sqlite_master where type = lower(:type) and sql is not null"
                        + " and (:name is null or upper(name) = :name) and (:base is null or upper(tbl_name) = :base) order by name";
                }
                else
                {
                    command.CommandText = "select text from " + alias + "." + SourceTable
                        + " where object_type = :type and (:name is null or object_name = :name) and :base is null order by object_name";
                    objectType = objectType.Replace("PACKAGE_SPEC", "PACKAGE").Replace('_', ' ');
                }
                command.Parameters.AddWithValue(":type", objectType);
                command.Parameters.AddWithValue(":name", (object)name ?? DBNull.Value);
                command.Parameters.AddWithValue(":base", (object)baseObjectName ?? DBNull.Value);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetString(0).Trim());
                    }
                }
            }
            return result;
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static string Literal(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>decode(expr, search, result [, search, result]... [, default]); null matches null.</summary>
        private static object Decode(object[] args)
        {
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (IsNull(args[0]) ? IsNull(args[i]) : Convert.ToString(args[0]) == Convert.ToString(args[i]))
                {
                    return args[i + 1];
                }
            }
            return args.Length % 2 == 0 ? args[args.Length - 1] : null;
        }

        private void Execute(string sql, string file = null)
        {
            using (SqliteCommand command = Sqlite.CreateCommand())
            {
                command.CommandText = sql;
                if (file != null)
                {
                    command.Parameters.AddWithValue(":file", file);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
