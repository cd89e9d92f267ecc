/*
 * Drives one run. The factory picks the execution type, and Run builds and connects only the
 * connectors that the type asks for. It takes the repository lock and checks or creates the
 * repository before handing the connector over, then calls Execute. Cleanup is nested so that the
 * lock is released before any connector is disconnected, and disconnection is still attempted when
 * the release throws.
 */
using System;
using OraVersion.Core.Database;
using OraVersion.Core.Executor;
using OraVersion.Core.FileSystem;
using OraVersion.Core.Project;

namespace OraVersion.Core.ScriptRunner
{
    /// <summary>
    /// Runs the requested execution type: hands it the project and the connectors that its Needs
    /// flags ask for, keeps the repository usable and locked for the run, and always releases the
    /// lock and disconnects, however the run ends.
    /// </summary>
    internal class OraVersionEngine
    {
        private readonly IExecutionTypeFactory executionTypeFactory;
        private readonly IExecutionArguments arguments;
        private readonly IInputOutputCommunicator ioCommunicator;
        private readonly IFileSystem fileSystem;

        public OraVersionEngine(IExecutionTypeFactory executionTypeFactory, IExecutionArguments arguments,
            IInputOutputCommunicator ioCommunicator, IFileSystem fileSystem)
        {
            this.executionTypeFactory = executionTypeFactory;
            this.arguments = arguments;
            this.ioCommunicator = ioCommunicator;
            this.fileSystem = fileSystem;
        }

        public void Run()
        {
            IExecutionType executionType = executionTypeFactory.GetExecutionType();
            IRepositoryConnector repoConnector = null;
            IApplyConnector sqlPlusConnector = null;
            IBaselineConnector baselineConnector = null;
            // Set only after AcquireRepositoryLock returns, so a run whose lock request failed
            // does not release a lock it never held.
            bool locked = false;

            try
            {
                // A project given to a type that does not need one is loaded all the same, so that
                // its baseline settings apply.
                if (executionType.NeedsVersionProject || !string.IsNullOrEmpty(arguments.ProjectFileIdentifier))
                {
                    executionType.VersionProject = new VersionProject(fileSystem, arguments.ProjectFileIdentifier);
                }

                if (executionType.NeedsRepositoryConnection)
                {
                    repoConnector = new RepositoryConnector(new ConnectionInfo(arguments.RepositoryConnectionString));
                    repoConnector.Connect();
                    repoConnector.AcquireRepositoryLock();
                    locked = true;
                    if (!PrepareRepository(repoConnector))
                    {
                        // Returning here still runs the finally block, which releases the lock and
                        // disconnects the repository connector.
                        return;
                    }
                    // The connector reaches the execution type only after the repository has been
                    // checked and found usable.
                    executionType.RepositoryConnector = repoConnector;
                }

                if (executionType.NeedsSqlPlusConnection)
                {
                    sqlPlusConnector = new SqlPlusConnector(new SqlPlus(new ConnectionInfo(arguments.SqlPlusConnectionString)));
                    sqlPlusConnector.Connect();
                    executionType.SqlPlusConnector = sqlPlusConnector;
                }

                if (executionType.NeedsBaselineConnection)
                {
                    baselineConnector = new BaselineConnector(new ConnectionInfo(arguments.BaselineConnectionString));
                    baselineConnector.Connect();
                    executionType.BaselineConnector = baselineConnector;
                }

                executionType.Execute();
            }
            finally
            {
                try
                {
                    // A connector that was created but not locked, for example because its Connect
                    // threw, skips the release and is only disconnected.
                    if (locked)
                    {
                        repoConnector.ReleaseRepositoryLock();
                    }
                }
                finally
                {
                    // A connector left null, because its type did not need it or an earlier step
                    // threw first, is skipped. The others are disconnected in the order
                    // repository, SQL*Plus, baseline.
                    foreach (IDatabaseConnectorBase connector in new IDatabaseConnectorBase[] { repoConnector, sqlPlusConnector, baselineConnector })
                    {
                        if (connector != null)
                        {
                            connector.Disconnect();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a missing repository, after asking first in an interactive run. Returns false
        /// when the user refuses; a repository this client cannot use throws.
        /// </summary>
        private bool PrepareRepository(IRepositoryConnector repoConnector)
        {
            RepositoryState state = repoConnector.CheckRepository();

            if (state == RepositoryState.NonExistent)
            {
                // A non-interactive run creates the missing repository without asking.
                if (ioCommunicator.IsInteractive)
                {
                    ioCommunicator.WritePrompt("The repository does not exist. Create it now? (y/n)");
                    string answer = ioCommunicator.ReadLine();
                    // Only y is accepted, in either case and with surrounding spaces: ' Y '
                    // creates the repository, while 'yes', an empty line or null refuses it.
                    if (answer == null || !answer.Trim().Equals("y", StringComparison.OrdinalIgnoreCase))
                    {
                        ioCommunicator.WriteLine("The repository was not created, so nothing was done.");
                        return false;
                    }
                }

                // CreateRepository returns the new state, which then passes through the same
                // usability check as an existing repository.
                state = repoConnector.CreateRepository();
                ioCommunicator.WriteLine("  Repository created.");
            }

            // The test is a bitwise AND, so any state sharing a bit with Acceptable passes.
            if ((state & RepositoryState.Acceptable) == 0)
            {
                throw new InvalidOperationException(string.Format("The repository cannot be used by this client. Repository state: {0}", state));
            }

            return true;
        }
    }
}
