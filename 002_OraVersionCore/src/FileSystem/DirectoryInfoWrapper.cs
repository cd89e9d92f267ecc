using System.IO;

namespace OraVersion.Core.FileSystem
{
    /// <summary>
    /// Thin wrapper over DirectoryInfo so directory access can be swapped out behind IDirectoryInfo.
    /// </summary>
    internal class DirectoryInfoWrapper : IDirectoryInfo
    {
        private DirectoryInfo directoryInfo;

        public bool Exists
        {
            get { return directoryInfo.Exists; }
        }

        public string FullName
        {
            get { return directoryInfo.FullName; }
        }

        public DirectoryInfoWrapper(DirectoryInfo directoryInfo)
        {
            this.directoryInfo = directoryInfo;
        }
    }
}
