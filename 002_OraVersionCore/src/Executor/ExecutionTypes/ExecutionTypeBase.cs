/*
 * Base of the execution types. The constructor stores the arguments, communicator and file system.
 * The engine then fills the project and connector fields through write-only setters, according to
 * the Needs flags. Execute hands over to the subclass's ExecuteInternal.
 */
using OraVersion.Core.Database;
using OraVersion.Core.FileSystem;
using OraVersion.Core.Project;

namespace OraVersion.Core.Executor.ExecutionTypes
{
    /// <summary>
    /// Holds what every execution type is handed; each type says by its Needs flags what else the
    /// engine must set before Execute.
    /// </summary>
    internal abstract class ExecutionTypeBase : IExecutionType
    {
        protected readonly IExecutionArguments arguments;
        protected readonly IInputOutputCommunicator ioCommunicator;
        protected readonly IFileSystem fileSystem;

        /// <summary>
        /// These are set after construction. The engine connects, unlocks and disconnects the
        /// connectors, so a subclass only uses them.
        /// </summary>
        protected IVersionProject versionProject;
        protected IRepositoryConnector repoConnector;
        protected IApplyConnector sqlPlusConnector;
        protected IBaselineConnector baselineConnector;

        /// <summary>
        /// Each flag defaults to false, and a subclass overrides only the ones it needs. A field
        /// whose flag stays false remains null, unless the engine sets it anyway, as it does for
        /// the project when an identifier is given.
        /// </summary>
        public virtual bool NeedsBaselineConnection
        {
            get { return false; }
        }

        public virtual bool NeedsRepositoryConnection
        {
            get { return false; }
        }

        public virtual bool NeedsSqlPlusConnection
        {
            get { return false; }
        }

        public virtual bool NeedsVersionProject
        {
            get { return false; }
        }

        public IBaselineConnector BaselineConnector
        {
            set { this.baselineConnector = value; }
        }

        public IRepositoryConnector RepositoryConnector
        {
            set { this.repoConnector = value; }
        }

        public IApplyConnector SqlPlusConnector
        {
            set { this.sqlPlusConnector = value; }
        }

        public IVersionProject VersionProject
        {
            set { this.versionProject = value; }
        }

        protected ExecutionTypeBase(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, IFileSystem fileSystem)
        {
            this.arguments = arguments;
            this.ioCommunicator = ioCommunicator;
            this.fileSystem = fileSystem;
        }

        public void Execute()
        {
            // Execute checks nothing itself, so the fields that the Needs flags ask for must be
            // set before this call.
            this.ExecuteInternal();
        }

        protected abstract void ExecuteInternal();
    }
}
