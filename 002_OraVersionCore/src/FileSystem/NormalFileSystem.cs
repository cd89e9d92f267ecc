/*
 * Implements the file-system abstraction directly over System.IO and wraps paths in
 * FileInfoWrapper objects, so callers deal only with IFileInfo. The path helpers build, normalise
 * and relativise strings without touching the disk. GetSha1FileHash and WriteFile work on real
 * files, and the hash reads through GetFileStream.
 */
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Xml.XPath;

namespace OraVersion.Core.FileSystem
{
	using System.IO;
	using System.Linq;

	internal class NormalFileSystem : IFileSystem
	{
		/// <summary>
		/// Joins the parts with the platform's directory separator without trimming, so parts that
		/// already end in a separator produce doubled separators. Example: ("a","b") gives "a/b".
		/// </summary>
		public string CombinePaths(params string[] paths)
		{
			bool first = true;
			string retVal = string.Empty;

			foreach(string path in paths)
			{
				retVal += (!first ? Path.DirectorySeparatorChar.ToString() : "") + path;

				if(first)
				{
					first = false;
				}
			}

			return retVal;
		}

		public IFileInfo GetFileInfo(string path)
		{
			return new FileInfoWrapper(path);
		}

		public IFileInfo[] GetFiles(string path, string searchPattern)
		{
			return Directory.GetFiles(path, searchPattern).Select(fn => new FileInfoWrapper(fn)).ToArray();
		}

		public Stream GetFileStream(IFileInfo fileInfo)
		{
			return File.OpenRead(fileInfo.FullName);
		}

		public string GetInvariantPath(string path)
		{
			// Only backslashes are converted; a path that already uses forward slashes comes back
			// unchanged.
			return path.Replace('\\', '/');
		}

		public string GetRelativePath(IFileInfo fileInfo, IDirectoryInfo baseDirectory, bool invariantPath = false)
		{
			// Assumes the file lies under baseDirectory and that the base path has no trailing
			// separator; the +1 skips that separator. Example: base C:\p and file C:\p\s\a.sql
			// give s\a.sql.
			string relativePath = fileInfo.FullName.Substring(baseDirectory.FullName.Length + 1);
			if(invariantPath) relativePath = this.GetInvariantPath(relativePath);
			return relativePath;
		}

		public byte[] GetSha1FileHash(IFileInfo fileInfo) {
			var sha1 = new SHA1Managed();
			using (var fs = this.GetFileStream(fileInfo)) {
				sha1.ComputeHash(fs);
				fs.Close();
			}

			// Hash holds the 20-byte SHA-1 digest computed by ComputeHash over the whole stream.
			return sha1.Hash;
		}

		/// <summary>
		/// By default new text is appended to any existing content; a missing parent directory is
		/// created first.
		/// </summary>
		public void WriteFile(IFileInfo fileInfo, string content, bool append = true) {
			if (!fileInfo.DirectoryInfo.Exists) {
				Directory.CreateDirectory(fileInfo.DirectoryInfo.FullName);
			}

			using (var writer = new StreamWriter(fileInfo.FullName, append)) {
				writer.Write(content);
				writer.Close();
			}
		}
	}
}
