/*
 * Run modes the executor can perform; Unknown is the zero default.
 */
namespace OraVersion.Core.Executor
{
    public enum ExecutionType
    {
        Unknown = 0,
        Apply,
        ApplyCount,
        Baseline,
        Preview,
        PreviewCount,
        Record,
        RecordCount
    }
}
