/*
 * Preview execution whose only addition is setting the inherited numberToApply to the Count from
 * the execution arguments.
 */
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Executor.ExecutionTypes
{
	internal class PreviewCountExecutionType
		: PreviewExecutionType
	{
		public PreviewCountExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, IFileSystem fileSystem)
			: base(arguments, ioCommunicator, fileSystem)
		{
			numberToApply = arguments.Count;
		}
	}
}
