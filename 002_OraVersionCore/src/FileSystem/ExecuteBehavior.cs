/*
 * How often a script runs: once, always or on change; Once is the zero default.
 */
namespace OraVersion.Core.FileSystem
{
    internal enum ExecuteBehavior
    {
        Once = 0,
        Always,
        OnChange
    }
}
