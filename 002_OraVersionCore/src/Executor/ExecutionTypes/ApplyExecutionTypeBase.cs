using OraVersion.Core.FileSystem;
using OraVersion.Core.Project;

namespace OraVersion.Core.Executor.ExecutionTypes
{
    /// <summary>
    /// Walks the project's scripts in order and hands each one that still needs applying to
    /// ExecuteApplyInternal, stopping after numberToApply scripts when a count was given.
    /// </summary>
    internal abstract class ApplyExecutionTypeBase : ExecutionTypeBase
    {
        /// <summary>
        /// Null applies every pending script.
        /// </summary>
        protected long? numberToApply;

        public override bool NeedsRepositoryConnection
        {
            get { return true; }
        }

        public override bool NeedsVersionProject
        {
            get { return true; }
        }

        protected ApplyExecutionTypeBase(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, IFileSystem fileSystem)
            : base(arguments, ioCommunicator, fileSystem)
        { }

        protected override void ExecuteInternal()
        {
            long applied = 0;

            while ((!numberToApply.HasValue || applied < numberToApply.Value) && versionProject.Scripts.MoveNext())
            {
                ScriptInstance instance = versionProject.Scripts.GetCurrent();
                string relativePath = fileSystem.GetRelativePath(instance.FileInfo, versionProject.ProjectBaseDirectory, true);
                byte[] hashValue = fileSystem.GetSha1FileHash(instance.FileInfo);

                // Always runs on every pass; OnChange runs again once the file's hash changed.
                if (instance.ExecuteBehavior == ExecuteBehavior.Always
                    || repoConnector.ChangeNeedsToBeApplied(versionProject.ProjectUid, relativePath, hashValue, instance.ExecuteBehavior == ExecuteBehavior.OnChange))
                {
                    applied++;
                    if (!ExecuteApplyInternal(instance, relativePath, hashValue))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false to stop the run.
        /// </summary>
        protected abstract bool ExecuteApplyInternal(ScriptInstance instance, string relativePath, byte[] hashValue);
    }
}
