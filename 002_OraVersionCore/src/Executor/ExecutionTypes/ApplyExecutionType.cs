/*
 * Runs one script through SQL*Plus and, only if it succeeds, records its relative path and hash as
 * applied for the project in the repository. If it fails, the captured SQL*Plus output is printed
 * and the script's error behavior decides whether the apply goes on. The connectors, project and
 * console writer are state inherited from the base type.
 */
using sf = OraVersion.Core.FileSystem;
using sp = OraVersion.Core.Project;

namespace OraVersion.Core.Executor.ExecutionTypes
{
    /// <summary>
    ///   Apply a version by running each script through SQL*Plus and recording 
    ///   the successfully applied scripts in the repository. 
    /// </summary>
    internal class ApplyExecutionType
        : ApplyExecutionTypeBase
    {
        #region Construction and Intialization
        /// <summary>
        /// Default contructor.
        /// </summary>
        public ApplyExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, sf.IFileSystem fileSystem)
            : base(arguments, ioCommunicator, fileSystem)
        { }
        #endregion

	/// <summary>
	/// True if this execution execution type requires a SqlPlus connection. 
	/// </summary>
        public override bool NeedsSqlPlusConnection
	{
            get
	    {
                // Running scripts needs a live SQL*Plus connection, so this always reports true.
                return true;
	    }
	}

        /// <summary>
        /// Called by the execution context to execute the apply.
        /// </summary>
        protected override bool ExecuteApplyInternal(sp.ScriptInstance instance, string relativePath, byte[] hashValue)
        {
            bool retVal = true;

            ioCommunicator.Write("  Applying \"{0}\"...", relativePath);

            // The script's error behavior and compiled object go to SQL*Plus along with the file;
            // the result decides whether the script is recorded.
            bool wasSuccessful = sqlPlusConnector.RunScript(instance.FileInfo, instance.ErrorBehavior, instance.CompiledObject);

            if (wasSuccessful)
            {
                // Recording happens only after success, so a failed script is never marked as
                // applied.
                repoConnector.RecordAppliedChange(versionProject.ProjectUid, relativePath, hashValue);
                ioCommunicator.WriteLine(" Done.");
            }
            else
            {
                ioCommunicator.WriteLine(" ***FAILED***.");
                ioCommunicator.WriteLine("SQL*Plus output:");
                ioCommunicator.WriteLine("-------------------------------------------------------------------------------");
                // The output captured from this run is framed by rule lines to help diagnose the
                // failure.
                ioCommunicator.WriteLine(sqlPlusConnector.LastScriptOutput);
                ioCommunicator.WriteLine("-------------------------------------------------------------------------------");

                switch (instance.ErrorBehavior)
                {
                    // With Continue, the failure is reported but true is still returned, and the
                    // script stays unrecorded.
                    case sf.ErrorBehavior.Continue:
                        break;
                    case sf.ErrorBehavior.Abort:
                        ioCommunicator.WriteLine("  Aborting apply due to error.");
                        // Returning false is the only way this method signals that the apply
                        // should stop.
                        retVal = false;
                        break;
                    default:
                        // Any other enumeration value throws instead of being treated as either
                        // behavior.
                        throw new Common.Exceptions.InvalidEnumerationValueException(typeof(sf.ErrorBehavior), 
                                                                                     instance.ErrorBehavior);
                }
            }

            return retVal;
        }
    }
}
