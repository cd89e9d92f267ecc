/*
 * Apply variant whose constructor sets numberToApply to arguments.Count after the base constructor
 * has run, so the count always wins.
 */
namespace OraVersion.Core.Executor.ExecutionTypes
{
    internal class ApplyCountExecutionType : ApplyExecutionType
    {
        public ApplyCountExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator,
            FileSystem.IFileSystem fileSystem)
            : base(arguments, ioCommunicator, fileSystem)
        {
            numberToApply = arguments.Count;
        }
    }
}
