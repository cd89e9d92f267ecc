/*
 * Minimal directory view for the file-system abstraction: existence and full path.
 */
namespace OraVersion.Core.FileSystem
{
    internal interface IDirectoryInfo
    {
        bool Exists { get; }

        string FullName { get; }
    }
}
