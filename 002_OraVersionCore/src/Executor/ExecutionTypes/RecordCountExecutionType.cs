namespace OraVersion.Core.Executor.ExecutionTypes
{
    /// <summary>
    /// Record run that stops after the number of scripts given on the command line instead of
    /// recording everything pending.
    /// </summary>
    internal class RecordCountExecutionType : RecordExecutionType
    {
        public RecordCountExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator,
            FileSystem.IFileSystem fileSystem)
            : base(arguments, ioCommunicator, fileSystem)
        {
            numberToApply = arguments.Count;
        }
    }
}
