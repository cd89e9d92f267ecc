/*
 * Preview mode of the apply process: instead of running a script, it only reports the script's
 * relative path as needing to be applied.
 */
using OraVersion.Core.FileSystem;
using OraVersion.Core.Project;
using OraVersion.Core.ScriptRunner;

namespace OraVersion.Core.Executor.ExecutionTypes
{
	internal class PreviewExecutionType : ApplyExecutionTypeBase
	{
		public PreviewExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, IFileSystem fileSystem)
			: base(arguments, ioCommunicator, fileSystem)
		{ }

		/// <summary>
		/// Returns true for every script handed to it.
		/// </summary>
		protected override bool ExecuteApplyInternal(ScriptInstance instance, string relativePath, byte[] hashValue)
		{
			ioCommunicator.WriteLine("  \"{0}\" needs to be applied.", relativePath);
			return true;
		}
	}
}
