/*
 * Pulls scripts from another project file. The constructor loads a VersionProject from the project
 * directory joined with the path and name attributes. MoveNext and both getters delegate to that
 * project's script container.
 */
using System;
using System.Xml;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
    internal class NestedScriptLocationStrategy : ScriptLocationStrategyBase
    {
        private readonly ScriptLocatorContainer scriptLocatorContainer;

        /// <summary>
        /// True because GetCurrentScriptInstance returns the nested container's ScriptInstance
        /// objects directly.
        /// </summary>
        public override bool RetrievesFullScriptInstance
        {
            get { return true; }
        }

        public NestedScriptLocationStrategy(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node)
            : base(fileSystem, projectDirectory)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            string path = ScriptLocator.GetAttributeStringValue(node, "path", string.Empty);
            string name = ScriptLocator.GetAttributeStringValue(node, "name", string.Empty);

            // The nested project is opened when this strategy is constructed, not on its first
            // MoveNext.
            VersionProject project = new VersionProject(fileSystem, fileSystem.GetFileInfo(fileSystem.CombinePaths(projectDirectory.FullName, path, name)));
            scriptLocatorContainer = project.Scripts;
        }

        public override bool MoveNext()
        {
            return scriptLocatorContainer.MoveNext();
        }

        public override IFileInfo GetCurrentScriptFile()
        {
            return scriptLocatorContainer.GetCurrent().FileInfo;
        }

        public override ScriptInstance GetCurrentScriptInstance()
        {
            return scriptLocatorContainer.GetCurrent();
        }
    }
}
