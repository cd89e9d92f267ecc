/*
 * Enumerates script instances: call MoveNext, then read the current instance.
 */
namespace OraVersion.Core.Project
{
    internal interface IScriptLocator
    {
        bool MoveNext();

        ScriptInstance GetCurrentScriptInstance();
    }
}
