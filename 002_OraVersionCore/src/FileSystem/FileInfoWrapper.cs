/*
 * Adapts System.IO.FileInfo to IFileInfo, forwarding each property to the wrapped instance.
 */
using System.IO;

namespace OraVersion.Core.FileSystem
{
    internal class FileInfoWrapper : IFileInfo
    {
        private FileInfo fileInfo;

        public string FullName
        {
            get { return fileInfo.FullName;  }
        }

        public bool Exists
        {
            get { return fileInfo.Exists; }
        }

        public string DirectoryName
        {
            get { return fileInfo.DirectoryName; }
        }

        public IDirectoryInfo DirectoryInfo
        {
            // Builds a fresh DirectoryInfoWrapper on every read, so two reads return different
            // objects for the same directory.
            get { return new DirectoryInfoWrapper(fileInfo.Directory); }
        }

        public FileInfoWrapper(string fileName)
        {
            fileInfo = new FileInfo(fileName);
        }
    }
}
