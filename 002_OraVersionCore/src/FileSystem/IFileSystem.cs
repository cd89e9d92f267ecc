/*
 * File-system abstraction over IFileInfo values: path handling, file lookup, streaming, writing
 * and SHA-1 hashing of file contents.
 */
namespace OraVersion.Core.FileSystem
{
    using System.IO;

    internal interface IFileSystem
    {
        string CombinePaths(params string[] paths);

        IFileInfo GetFileInfo(string path);

        IFileInfo[] GetFiles(string path, string searchPattern);

        Stream GetFileStream(IFileInfo fileInfo);

        string GetInvariantPath(string path);

        string GetRelativePath(IFileInfo fileInfo, IDirectoryInfo baseDirectory, bool invariantPath = false);

        byte[] GetSha1FileHash(IFileInfo fileInfo);

        /// <summary>
        /// append defaults to true, so content is added to an existing file unless false is passed.
        /// </summary>
        void WriteFile(IFileInfo fileInfo, string content, bool append = true);
    }
}
