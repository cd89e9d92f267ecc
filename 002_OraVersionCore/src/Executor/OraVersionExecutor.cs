/*
 * Builds a Ninject kernel from the core and file-system modules when the executor is constructed;
 * Execute then resolves an OraVersionEngine from that kernel and runs it.
 */
using Ninject;
using Ninject.Parameters;
using OraVersion.Core.Executor.ExecutionTypes;
using OraVersion.Core.FileSystem;
using OraVersion.Core.FileSystem.Baseline;
using OraVersion.Core.Project;
using OraVersion.Core.ScriptRunner;
using System;

namespace OraVersion.Core.Executor
{
	public class OraVersionExecutor
	{
		/// <summary>
		/// The repository version as stored in OV$REPO; CLIENT_REPOSITORY_VERSION is parsed from it.
		/// </summary>
		public const string CLIENT_REPOSITORY_VERSION_STRING = "00.01.00";
		/// <summary>
		/// new Version("00.01.00") parses to Major 0, Minor 1, Build 0.
		/// </summary>
		public static readonly Version CLIENT_REPOSITORY_VERSION = new Version(CLIENT_REPOSITORY_VERSION_STRING);

		private IKernel kernel;

		public OraVersionExecutor(ExecutionArguments arguments)
			: this(arguments, null)
		{ }

		public OraVersionExecutor(ExecutionArguments arguments, IInputOutputCommunicator ioCommunicator)
		{
			// A null communicator is replaced with EmptyInputOutputCommunicator, so the core
			// module always receives one.
			var coreModule = new OraVersionCoreModule(arguments, ioCommunicator ?? new EmptyInputOutputCommunicator());
			var fileSystemModule = new OraVersion.Core.FileSystem.FileSystemModule();
			kernel = new StandardKernel(coreModule, fileSystemModule);
		}

		public void Execute()
		{
			var engine = kernel.Get<OraVersionEngine>();
			engine.Run();
		}
	}
}
