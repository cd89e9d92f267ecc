using sf = OraVersion.Core.FileSystem;
using sp = OraVersion.Core.Project;
namespace OraVersion.Core.Executor.ExecutionTypes
{
    /// <summary>
    ///   Apply a version by recording each script as applied in the repository 
    ///   without running it. 
    /// </summary>
    internal class RecordExecutionType
        : ApplyExecutionTypeBase
    {
        #region Construction and Intialization
        /// <summary>
        /// Default contructor.
        /// </summary>
        public RecordExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, sf.IFileSystem fileSystem)
            : base(arguments, ioCommunicator, fileSystem)
        { }
        #endregion

        /// <summary>
        /// Called by the execution context to execute the apply.
        /// </summary>
        protected override bool ExecuteApplyInternal(sp.ScriptInstance instance, string relativePath, byte[] hashValue)
        {
            ioCommunicator.Write("  Recording \"{0}\"...", relativePath);

            // The script is not run here, so the change is recorded unconditionally with the hash
            // supplied by the caller.
            repoConnector.RecordAppliedChange(versionProject.ProjectUid, relativePath, hashValue);

            ioCommunicator.WriteLine(" Done.");

            // Always true: recording alone never asks the caller to stop the apply.
            return true;
        }
    }
}
