/*
 * Yields numbered scripts by formatting the name attribute with a rising index through
 * String.Format. A name of "{0:000}.sql" tries 001.sql, 002.sql and so on under the path
 * attribute, stopping at the first number with no file.
 */
using System;
using System.Xml;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
    internal class SequentialScriptLocationStrategy : ScriptLocationStrategyBase
    {
        private string path;
        private string name;
        private int sequenceIndex;
        private IFileInfo currentScriptFile = null;

        private string CurrentSequenceFileName
        {
            get { return String.Format(name, sequenceIndex); }
        }

        public SequentialScriptLocationStrategy(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node) : base(fileSystem, projectDirectory)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            path = ScriptLocator.GetAttributeStringValue(node, "path", String.Empty);
            name = ScriptLocator.GetAttributeStringValue(node, "name", String.Empty);
        }

        public override bool MoveNext()
        {
            // The index starts at 0, so the first file tried uses 1.
            sequenceIndex++;

            currentScriptFile = fileSystem.GetFileInfo(fileSystem.CombinePaths(projectDirectory.FullName, path, CurrentSequenceFileName));
            if (!currentScriptFile.Exists)
            {
                // Undoing the increment leaves the index on the last file found, so the next call
                // retries the same missing number; with files 1, 2 and 4, file 4 is never reached.
                sequenceIndex--;
                currentScriptFile = null;
            }

            return (currentScriptFile != null);
        }

        public override IFileInfo GetCurrentScriptFile()
        {
            if (currentScriptFile == null)
            {
                throw new InvalidOperationException("You must successfully call MoveNext() before getting the current script instance.");
            }

            return currentScriptFile;
        }
    }
}
