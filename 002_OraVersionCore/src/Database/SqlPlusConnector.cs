using System;
using System.Text;
using System.Text.RegularExpressions;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Database
{
    /// <summary>
    /// Runs script files one at a time in a SQL*Plus session; a script succeeds when SQL*Plus
    /// reports no error for it.
    /// </summary>
    internal class SqlPlusConnector : IApplyConnector
    {
        /// <summary>
        /// Prompted after each script, so its output ends where this line is read back.
        /// </summary>
        private const string END_OF_SCRIPT = "OV$END_OF_SCRIPT";

        private static readonly Regex errorLine = new Regex(@"\b(ORA|SP2|PLS)-\d+");
        private static readonly Regex compilationWarningLine = new Regex(@"^Warning: .* created with compilation errors\.");

        private readonly ISqlPlus sqlPlus;

        public string LastScriptOutput { get; private set; }

        public bool Connected
        {
            get { return sqlPlus.Connected; }
        }

        public SqlPlusConnector(ISqlPlus sqlPlus)
        {
            if (sqlPlus == null)
            {
                throw new ArgumentNullException("sqlPlus");
            }

            this.sqlPlus = sqlPlus;
        }

        public void Connect()
        {
            sqlPlus.Connect();
        }

        public void Disconnect()
        {
            sqlPlus.Disconnect();
        }

        /// <summary>
        /// Abort makes SQL*Plus exit at the first failing statement; the session is started again
        /// for the next script.
        /// </summary>
        public bool RunScript(IFileInfo scriptFile, ErrorBehavior errorBehavior, bool compiledObject = false)
        {
            if (sqlPlus.ProcessHasExited)
            {
                sqlPlus.Disconnect();
                sqlPlus.Connect();
            }

            sqlPlus.WriteLine(errorBehavior == ErrorBehavior.Abort ? "whenever sqlerror exit" : "whenever sqlerror continue");
            sqlPlus.WriteLine("@\"" + scriptFile.FullName + "\"");
            sqlPlus.WriteLine("prompt " + END_OF_SCRIPT);

            bool succeeded = true;
            StringBuilder output = new StringBuilder();
            string line;
            while ((line = sqlPlus.ReadLine()) != null && line != END_OF_SCRIPT)
            {
                output.AppendLine(line);
                // PL/SQL created with compilation errors is only a warning to SQL*Plus, so it
                // fails the script only when the script is marked as a compiled object.
                if (errorLine.IsMatch(line) || (compiledObject && compilationWarningLine.IsMatch(line)))
                {
                    succeeded = false;
                }
            }

            LastScriptOutput = output.ToString();
            return succeeded;
        }

        public void Dispose()
        {
            sqlPlus.Dispose();
        }
    }
}
