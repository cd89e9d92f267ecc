using System;
using System.Diagnostics;

namespace OraVersion.Core.Database
{
    /// <summary>
    /// Runs the sqlplus program found on the PATH, logged on with the connection's SQL*Plus form,
    /// and talks to it through its standard input and output.
    /// </summary>
    internal class SqlPlus : ISqlPlus
    {
        private readonly IConnectionInfo connectionInfo;
        private Process process;

        public bool Connected
        {
            get { return process != null; }
        }

        public bool ProcessHasExited
        {
            get { return process == null || process.HasExited; }
        }

        public SqlPlus(IConnectionInfo connectionInfo)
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
                ProcessStartInfo startInfo = new ProcessStartInfo("sqlplus")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                // -S leaves out the banner and prompts; -L gives up after one failed logon
                // instead of asking for another.
                startInfo.ArgumentList.Add("-S");
                startInfo.ArgumentList.Add("-L");
                startInfo.ArgumentList.Add(connectionInfo.SqlPlusConnectionString);
                process = Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Closing standard input ends the session the way an exit command does, and also works
        /// once the process has gone.
        /// </summary>
        public void Disconnect()
        {
            if (process != null)
            {
                process.StandardInput.Close();
                process.WaitForExit();
                process.Dispose();
                process = null;
            }
        }

        public void WriteLine(string message)
        {
            process.StandardInput.WriteLine(message);
        }

        public string ReadLine()
        {
            return process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
