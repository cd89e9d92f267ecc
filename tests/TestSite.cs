/*
 * Gives each test a fresh temporary folder with its own database path, helpers to write files and
 * project files there, a way to run one OraVersionExecutor job, and direct SQL for setup and
 * checks. Run and Sql both connect through Connection, so every user a test names reaches the same
 * db path inside Folder. Communicator gathers all job output into one string and hands out prompt
 * answers in order; Dispose removes the folder with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Oracle.DataAccess.Client;
using OraVersion.Core.Executor;

namespace OraVersion.Tests
{
    /// <summary>
    /// A temporary folder holding a project and a stand-in database, with the SQL*Plus stand-in
    /// (built beside the tests) on the PATH.
    /// </summary>
    internal sealed class TestSite : IDisposable
    {
        static TestSite()
        {
            // Runs once per process: putting the test output folder first on PATH makes the
            // SQL*Plus program built there the one that is found.
            Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Each TestSite makes a new, uniquely named folder, so tests share neither files nor
        /// database.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("oraversion-").FullName;

        public string Connection(string user)
        {
            // Only the user changes between connections; password and data source are fixed, so
            // all users reach the same db path under Folder.
            return "User Id=" + user + ";Password=pw;Data Source=" + Path.Combine(Folder, "db");
        }

        public string Write(string relativePath, string text)
        {
            string path = Path.Combine(Folder, relativePath);
            // Parent folders are created so nested paths like seq/001.sql can be written directly;
            // an existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Writes a project file whose scriptLocators element holds the given locators.</summary>
        public string Project(string locators, string uid = "TEST", string relativePath = "project.xml")
        {
            // uid and locators are pasted in as raw text, so the locators must already be
            // well-formed XML.
            return Write(relativePath, "<oraVersion><project uid=\"" + uid + "\"><scriptLocators>" + locators + "</scriptLocators></project></oraVersion>");
        }

        /// <summary>
        /// Null means the job gets no baseline settings string.
        /// </summary>
        public string BaselineSettings { get; set; }

        /// <summary>Runs one job through OraVersionExecutor; answers are typed at its prompts.</summary>
        public Communicator Run(ExecutionType type, string projectFile, long count = 0, params string[] answers)
        {
            // Passing any answers makes the job interactive; with none it runs without prompting.
            Communicator io = new Communicator(answers);
            // The repository is the REPO user, while scripts and baselines run as APP.
            ExecutionArguments arguments = new ExecutionArguments
            {
                ExecutionType = type,
                ProjectFileIdentifier = projectFile,
                Count = count,
                RepositoryConnectionString = Connection("REPO"),
                SqlPlusConnectionString = Connection("APP"),
                BaselineConnectionString = Connection("APP"),
                BaselineSettingsString = BaselineSettings,
            };
            new OraVersionExecutor(arguments, io).Execute();
            return io;
        }

        /// <summary>Runs statements as the user on the stand-in and returns the first column of the last.</summary>
        public List<string> Sql(string user, params string[] statements)
        {
            List<string> result = new List<string>();
            using (OracleConnection connection = new OracleConnection(Connection(user)))
            {
                connection.Open();
                foreach (string statement in statements)
                {
                    // Rows are cleared for each statement, so only the last statement's rows come
                    // back, and a last statement that is not a select yields an empty list.
                    result.Clear();
                    using (OracleCommand command = connection.CreateCommand())
                    {
                        command.CommandText = statement;
                        // Only statements that begin with lowercase select are read as queries;
                        // everything else is executed without reading rows.
                        if (!statement.TrimStart().StartsWith("select"))
                        {
                            command.ExecuteNonQuery();
                            continue;
                        }
                        using (OracleDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Queries must name their column result, as the callers' queries
                                // do.
                                result.Add(reader["result"].ToString());
                            }
                        }
                    }
                }
            }
            return result;
        }

        public void Dispose()
        {
            // Deletes the folder recursively, with everything written under it.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>Keeps what the engine writes and answers its prompts from a list.</summary>
    internal sealed class Communicator : IInputOutputCommunicator
    {
        private readonly Queue<string> answers;
        private readonly StringBuilder output = new StringBuilder();

        public Communicator(string[] answers)
        {
            this.answers = new Queue<string>(answers);
            // Interactive exactly when at least one answer was given.
            IsInteractive = answers.Length > 0;
        }

        public bool IsInteractive { get; private set; }

        public string Output
        {
            get { return output.ToString(); }
        }

        public int Prompts { get; private set; }

        public void Write(string message) { output.Append(message); }

        public void Write(string format, object arg) { output.AppendFormat(format, arg); }

        public void Write(string format, params object[] args) { output.AppendFormat(format, args); }

        public void WriteLine(string message) { output.AppendLine(message); }

        public void WriteLine(string format, object arg) { output.AppendFormat(format, arg).AppendLine(); }

        public void WriteLine(string format, params object[] args) { output.AppendFormat(format, args).AppendLine(); }

        /// <summary>
        /// Counts each prompt so tests can check how many were asked.
        /// </summary>
        public void WritePrompt(string prompt) { Prompts++; output.Append(prompt).Append(": "); }

        /// <summary>
        /// Hands out the next answer; a prompt beyond the list throws, as Dequeue does on an empty
        /// queue.
        /// </summary>
        public string ReadLine() { return answers.Dequeue(); }
    }
}
