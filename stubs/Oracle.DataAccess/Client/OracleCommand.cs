// Stand-in for Oracle's data provider and database (Oracle.DataAccess.Client), on SQLite: only the
// members that OraVersion calls. See README.md.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Runs one statement: a PL/SQL block through PlSqlBlock, the creation of stored code by
    /// keeping its source text, and any other SQL on SQLite after the Oracle words SQLite lacks
    /// are put in its terms. Parameters are bound by name.
    /// </summary>
    public sealed class OracleCommand : IDisposable
    {
        private static readonly Regex block = new Regex(@"^\s*(declare|begin)\b", RegexOptions.IgnoreCase);
        private static readonly Regex storedCode = new Regex(
            @"^\s*create\s+(or\s+replace\s+)?(procedure|function|package\s+body|package|trigger|view|sequence)\s+(?:(""[^""]+""|[\w$#]+)\s*\.\s*)?(""[^""]+""|[\w$#]+)",
            RegexOptions.IgnoreCase);
        private static readonly Regex plSqlEnd = new Regex(@"\bend(\s+""?[\w$#]+""?)?\s*;\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex oracleWords = new Regex(@"('(?:[^']|'')*')|\b(systimestamp|dbms_metadata\.get_ddl)\b|\b\w+\s*=>\s*", RegexOptions.IgnoreCase);

        private readonly OracleConnection connection;

        public string CommandText { get; set; }

        /// <summary>The stand-in always binds by name.</summary>
        public bool BindByName { get; set; }

        public OracleParameterCollection Parameters { get; private set; }

        internal OracleCommand(OracleConnection connection)
        {
            this.connection = connection;
            Parameters = new OracleParameterCollection();
        }

        public int ExecuteNonQuery()
        {
            if (block.IsMatch(CommandText))
            {
                new PlSqlBlock(connection, Parameters).Run(CommandText);
                return -1;
            }

            Match code = storedCode.Match(CommandText);
            if (code.Success)
            {
                StoreCode(code);
                return 0;
            }

            using (SqliteCommand command = CreateSqliteCommand())
            {
                return Run(command.ExecuteNonQuery);
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = CreateSqliteCommand())
            {
                return Run(command.ExecuteScalar);
            }
        }

        public OracleDataReader ExecuteReader()
        {
            SqliteCommand command = CreateSqliteCommand();
            return new OracleDataReader(command, Run(command.ExecuteReader));
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Keeps the source text of a procedure, function, package, trigger, view or sequence in
        /// its schema. PL/SQL that does not close with its end is kept, but reported the way
        /// Oracle reports code created with compilation errors.
        /// </summary>
        private void StoreCode(Match code)
        {
            string objectType = Regex.Replace(code.Groups[2].Value.ToUpperInvariant(), @"\s+", " ");
            string schema = code.Groups[3].Success ? Name(code.Groups[3].Value) : connection.User;
            string name = Name(code.Groups[4].Value);
            string alias = connection.SchemaAlias(schema);

            if (!code.Groups[1].Success && connection.GetDdl(objectType.Replace(' ', '_'), schema, name, null).Any())
            {
                throw new OracleException(955, "name is already used by an existing object");
            }

            using (SqliteCommand command = connection.Sqlite.CreateCommand())
            {
                command.CommandText = "insert or replace into " + alias + ".\"stub$source\" (object_type, object_name, text) values (:type, :name, :text)";
                command.Parameters.AddWithValue(":type", objectType);
                command.Parameters.AddWithValue(":name", name);
                command.Parameters.AddWithValue(":text", CommandText.Trim());
                Run(command.ExecuteNonQuery);
            }

            if (objectType != "VIEW" && objectType != "SEQUENCE" && !plSqlEnd.IsMatch(CommandText))
            {
                throw new OracleException(24344, "success with compilation error");
            }
        }

        private static string Name(string identifier)
        {
            return identifier.StartsWith("\"") ? identifier.Trim('"') : identifier.ToUpperInvariant();
        }

        private SqliteCommand CreateSqliteCommand()
        {
            SqliteCommand command = connection.Sqlite.CreateCommand();
            // String literals stay as written; systimestamp becomes SQLite's current_timestamp, and
            // get_ddl, called in named notation, becomes the stand-in's function with its
            // arguments in Oracle's order.
            command.CommandText = oracleWords.Replace(CommandText, m =>
                m.Groups[1].Success ? m.Value
                : m.Groups[2].Success ? (m.Value.ToLowerInvariant() == "systimestamp" ? "current_timestamp" : "dbms_metadata_get_ddl")
                : string.Empty);
            foreach (OracleParameter parameter in Parameters)
            {
                command.Parameters.AddWithValue(":" + parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        private static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException e)
            {
                throw OracleException.From(e);
            }
        }
    }
}
