// Stand-in for SQL*Plus, Oracle's command-line client: logs on to the Oracle.DataAccess stand-in
// and runs the commands and script files that OraVersion sends it. See README.md.
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Oracle.DataAccess.Client;

namespace SqlPlusStandIn
{
    /// <summary>
    /// sqlplus [-S] [-L] user/password@FOLDER: reads commands from standard input. A script line
    /// ending in ';' ends SQL; a lone '/' ends a PL/SQL block or stored code. Commands: @file,
    /// prompt, whenever sqlerror exit|continue, exit and quit. Errors print as SQL*Plus prints them.
    /// </summary>
    internal static class Program
    {
        private static readonly Regex plSqlStart = new Regex(@"^(declare|begin)\b|^create\s+(or\s+replace\s+)?(procedure|function|package|trigger)\b", RegexOptions.IgnoreCase);
        private static readonly Regex createdObject = new Regex(@"^\s*(create|drop|alter)\s+(?:or\s+replace\s+)?(?:unique\s+)?(package\s+body|\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex changedRows = new Regex(@"^\s*(insert|update|delete)\b", RegexOptions.IgnoreCase);

        private static OracleConnection connection;
        private static bool exitOnError;

        private static int Main(string[] args)
        {
            // The optional as clause is matched but not passed on, so no DBA Privilege is set,
            // unlike SQL*Plus, which connects with that privilege.
            Match logon = Regex.Match(args[args.Length - 1], @"^([^/]*)/([^@]*)@(.*?)(\s+as\s+\w+)?$", RegexOptions.IgnoreCase);
            DbConnectionStringBuilder connectInfo = new DbConnectionStringBuilder();
            connectInfo["User Id"] = logon.Groups[1].Value;
            connectInfo["Password"] = logon.Groups[2].Value;
            connectInfo["Data Source"] = logon.Groups[3].Value;
            try
            {
                connection = new OracleConnection(connectInfo.ConnectionString);
                connection.Open();
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR:");
                Console.WriteLine(e.Message);
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("SP2-0751: Unable to connect to Oracle.  Exiting SQL*Plus");
                return 1;
            }

            Run(Console.In);
            connection.Dispose();
            return 0;
        }

        private static void Run(TextReader input)
        {
            StringBuilder buffer = new StringBuilder();
            bool plSql = false;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string trimmed = line.Trim();
                if (buffer.Length == 0)
                {
                    if (trimmed.Length == 0 || trimmed.StartsWith("--") || RunCommand(trimmed))
                    {
                        continue;
                    }
                    plSql = plSqlStart.IsMatch(trimmed);
                }

                if (trimmed == "/" || (!plSql && trimmed.EndsWith(";")))
                {
                    buffer.AppendLine(trimmed == "/" ? string.Empty : line.TrimEnd().TrimEnd(';'));
                    Execute(buffer.ToString().Trim());
                    buffer.Clear();
                }
                else
                {
                    buffer.AppendLine(line);
                }
            }
        }

        private static bool RunCommand(string command)
        {
            Match match;
            if ((match = Regex.Match(command, @"^whenever\s+sqlerror\s+(exit|continue)\b", RegexOptions.IgnoreCase)).Success)
            {
                exitOnError = match.Groups[1].Value.ToLowerInvariant() == "exit";
            }
            else if ((match = Regex.Match(command, @"^prompt\b\s?(.*)$", RegexOptions.IgnoreCase)).Success)
            {
                Console.WriteLine(match.Groups[1].Value);
            }
            else if ((match = Regex.Match(command, @"^@""?([^""]+)""?$")).Success)
            {
                if (!File.Exists(match.Groups[1].Value))
                {
                    Console.WriteLine("SP2-0310: unable to open file \"{0}\"", match.Groups[1].Value);
                    return true;
                }
                using (StreamReader script = new StreamReader(match.Groups[1].Value))
                {
                    Run(script);
                }
            }
            else if (Regex.IsMatch(command, @"^(exit|quit)\b", RegexOptions.IgnoreCase))
            {
                connection.Dispose();
                // An argument such as exit 1 is ignored and the process still ends with 0, unlike
                // SQL*Plus, which exits with the given code.
                Environment.Exit(0);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>The word SQL*Plus reports a statement with: create gives created, drop dropped.</summary>
        private static string Past(string verb)
        {
            verb = verb.ToLowerInvariant();
            return verb == "drop" ? "dropped" : verb == "insert" ? "created" : verb.TrimEnd('e') + "ed";
        }

        private static void Execute(string statement)
        {
            Match created = createdObject.Match(statement);
            string kind = created.Success ? char.ToUpperInvariant(created.Groups[2].Value[0]) + Regex.Replace(created.Groups[2].Value.Substring(1).ToLowerInvariant(), @"\s+", " ") : null;
            try
            {
                if (Regex.IsMatch(statement, @"^(commit|rollback)$", RegexOptions.IgnoreCase))
                {
                    // Every statement of the stand-in commits by itself.
                    Console.WriteLine();
                    Console.WriteLine("{0} complete.", char.ToUpperInvariant(statement[0]) + statement.Substring(1).ToLowerInvariant());
                    return;
                }

                int rows;
                using (OracleCommand command = connection.CreateCommand())
                {
                    command.CommandText = statement;
                    rows = command.ExecuteNonQuery();
                }

                Console.WriteLine();
                Match changed = changedRows.Match(statement);
                if (created.Success)
                {
                    Console.WriteLine("{0} {1}.", kind, Past(created.Groups[1].Value));
                }
                else if (changed.Success)
                {
                    Console.WriteLine("{0} {1} {2}.", rows, rows == 1 ? "row" : "rows", Past(changed.Groups[1].Value));
                }
                else if (plSqlStart.IsMatch(statement))
                {
                    Console.WriteLine("PL/SQL procedure successfully completed.");
                }
            }
            catch (OracleException e)
            {
                Console.WriteLine();
                if (e.Number == 24344)
                {
                    Console.WriteLine("Warning: {0} created with compilation errors.", kind);
                    return;
                }
                Console.WriteLine("ERROR at line 1:");
                Console.WriteLine(e.Message);
                if (exitOnError)
                {
                    connection.Dispose();
                    Environment.Exit(0);
                }
            }
        }
    }
}
