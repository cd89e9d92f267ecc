/*
 * Chooses the execution strategy for a run. The constructor checks and stores the arguments, the
 * I/O communicator and the file system. GetExecutionType maps arguments.ExecutionType to one of
 * seven strategy classes, handing each of them the same three objects.
 */
using System;
using FS = OraVersion.Core.FileSystem;
using EC = OraVersion.Core.Executor.ExecutionTypes;
using OraVersion.Core.Common.Exceptions;

namespace OraVersion.Core.Executor
{
    internal class ExecutionTypeFactory : IExecutionTypeFactory
    {
        private readonly FS.IFileSystem fileSystem;
        private readonly IExecutionArguments arguments;
        private readonly IInputOutputCommunicator ioCommunicator;

        /// <summary>
        /// Null dependencies are rejected here, so every strategy built later receives non-null
        /// collaborators.
        /// </summary>
        public ExecutionTypeFactory(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, FS.IFileSystem fileSystem)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            if (ioCommunicator == null)
            {
                throw new ArgumentNullException("ioCommunicator");
            }

            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }

            this.arguments = arguments;
            this.ioCommunicator = ioCommunicator;
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Builds a new strategy object on each call; nothing is cached between calls.
        /// </summary>
        public IExecutionType GetExecutionType()
        {
            IExecutionType result;

            switch (arguments.ExecutionType)
            {
                case ExecutionType.Apply:
                    result = new EC.ApplyExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                // The Count variants are separate classes. ApplyCountExecutionType, for one, only
                // sets numberToApply from arguments.Count on top of ApplyExecutionType.
                case ExecutionType.ApplyCount:
                    result = new EC.ApplyCountExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                case ExecutionType.Baseline:
                    result = new EC.BaselineExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                case ExecutionType.Preview:
                    result = new EC.PreviewExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                case ExecutionType.PreviewCount:
                    result = new EC.PreviewCountExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                case ExecutionType.Record:
                    result = new EC.RecordExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                case ExecutionType.RecordCount:
                    result = new EC.RecordCountExecutionType(arguments, ioCommunicator, fileSystem);
                    break;
                // Unknown is a declared value that cannot run, so it gets its own
                // InvalidOperationException instead of the generic enum error.
                case ExecutionType.Unknown:
                    throw new InvalidOperationException("Cannot execute an unknown execution type");
                // Any value outside the declared cases, such as an arbitrary integer cast to
                // ExecutionType, ends here.
                default:
                    throw new InvalidEnumerationValueException(typeof(ExecutionType), arguments.ExecutionType);
            }

            return result;
        }
    }
}
