/*
 * Yields, one per MoveNext, the files that GetFiles returns for the project directory joined with
 * the path attribute, given the name attribute. The listing is taken once, on the first MoveNext,
 * and then walked by index.
 */
using System;
using System.Xml;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
    internal class DirectoryScriptLocationStrategy : ScriptLocationStrategyBase
    {
        /// <summary>
        /// -1 marks the position before the first file, so GetCurrentScriptFile throws until a
        /// successful MoveNext.
        /// </summary>
        private const int INVALID_INDEX = -1;

        private string path;
        private string name;
        private int currentIndex = INVALID_INDEX;
        private IFileInfo[] files;

        public DirectoryScriptLocationStrategy(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node) : base(fileSystem, projectDirectory)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            path = ScriptLocator.GetAttributeStringValue(node, "path", string.Empty);
            name = ScriptLocator.GetAttributeStringValue(node, "name", string.Empty);
        }

        public override bool MoveNext()
        {
            // Files added to the folder after this first listing are not seen by later calls.
            if (files == null)
            {
                files = fileSystem.GetFiles(fileSystem.CombinePaths(projectDirectory.FullName, path), name);
            }

            // Past the end the index stays at files.Length, so each further MoveNext returns false
            // instead of indexing out of range or starting over.
            if (currentIndex < files.Length)
            {
                currentIndex++;
            }

            return (currentIndex < files.Length);
        }

        public override IFileInfo GetCurrentScriptFile()
        {
            // With two files, MoveNext moves the index to 0 and 1 (true), then to 2 (false); this
            // check throws at -1 and at 2.
            if (currentIndex == INVALID_INDEX || currentIndex >= files.Length)
            {
                throw new InvalidOperationException("GetCurrentScriptFile must be preceded by a successful MoveNext call");
            }
            
            return files[currentIndex];
        }
    }
}
