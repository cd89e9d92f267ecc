/*
 * Choice between aborting and continuing after an error; Abort is the zero default.
 */
namespace OraVersion.Core.FileSystem
{
    internal enum ErrorBehavior
    {
        Abort = 0,
        Continue
    }
}
