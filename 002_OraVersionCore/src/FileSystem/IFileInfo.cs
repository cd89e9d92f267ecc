/*
 * Minimal file view exposing full path, existence, and its parent directory both as a name and as
 * an IDirectoryInfo.
 */
namespace OraVersion.Core.FileSystem
{
    using OraVersion.Core.Database;

    internal interface IFileInfo
    {
        string FullName { get; }

        bool Exists { get; }

        string DirectoryName { get; }

        IDirectoryInfo DirectoryInfo { get; }
    }
}
