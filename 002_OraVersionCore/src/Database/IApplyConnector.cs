/*
 * Declares a database connector that runs a script file and exposes that run's output.
 */
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Database
{
    internal interface IApplyConnector : IDatabaseConnectorBase
    {
        string LastScriptOutput { get; }
        bool RunScript(IFileInfo scriptFile, ErrorBehavior errorBehavior, bool compiledObject = false);
    }
}
