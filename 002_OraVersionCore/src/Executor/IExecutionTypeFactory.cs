/*
 * Produces the execution type to run; the call takes no arguments.
 */
namespace OraVersion.Core.Executor
{
    internal interface IExecutionTypeFactory
    {
        IExecutionType GetExecutionType();
    }
}
