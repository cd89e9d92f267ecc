/*
 * Steps through scripts with MoveNext and yields the current one as a file or a ScriptInstance;
 * RetrievesFullScriptInstance flags the instance form.
 */
namespace OraVersion.Core.Project
{
    using OraVersion.Core.FileSystem;

    internal interface IScriptLocationStrategy
    {
        bool RetrievesFullScriptInstance { get; }

        bool MoveNext();

        IFileInfo GetCurrentScriptFile();

        ScriptInstance GetCurrentScriptInstance();
    }
}
