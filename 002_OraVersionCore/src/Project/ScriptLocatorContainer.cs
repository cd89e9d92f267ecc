/*
 * Chains the script locators described by one XML node's child elements, in document order, into a
 * single sequence. The first MoveNext creates a locator for the first non-comment child through
 * the factory. When that locator runs dry, MoveNext moves to the next sibling and creates a new
 * locator, so callers see one continuous stream. GetCurrent forwards to whichever locator is
 * active.
 */
using System;
using System.Xml;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
    internal class ScriptLocatorContainer
    {
        private readonly IDirectoryInfo projectDirectory;
        private readonly IFileSystem fileSystem;
        private readonly IScriptLocatorFactory scriptLocatorFactory;
        private readonly XmlNode scriptLocatorNodes = null;

        private XmlNode currentLocatorNode = null;
        private IScriptLocator currentLocator = null;

        public ScriptLocatorContainer(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode scriptLocatorNodes, IScriptLocatorFactory scriptLocatorFactory = null)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }

            if (projectDirectory == null)
            {
                throw new ArgumentNullException("projectDirectory");
            }

            this.fileSystem = fileSystem;
            this.projectDirectory = projectDirectory;
            this.scriptLocatorNodes = scriptLocatorNodes;
            // Without a factory argument, DefaultScriptLocatorFactory builds the locators.
            this.scriptLocatorFactory = scriptLocatorFactory ?? new DefaultScriptLocatorFactory();
        }

        public bool MoveNext()
        {
            bool result = false;

            if (currentLocator == null && scriptLocatorNodes != null && scriptLocatorNodes.HasChildNodes)
            {
                currentLocatorNode = scriptLocatorNodes.FirstChild;
                while (currentLocatorNode != null && currentLocatorNode.NodeType == XmlNodeType.Comment)
                {
                    currentLocatorNode = currentLocatorNode.NextSibling;
                }

                currentLocator = scriptLocatorFactory.GetScriptLocator(
                    fileSystem, projectDirectory, currentLocatorNode);
            }

            if (currentLocator != null)
            {
                // Keeps stepping past empty locators and comment siblings until one yields a
                // script or the siblings run out. With children Directory (two files), Sequential
                // (none) and Directory (one file), calls return true three times, then false.
                do
                {
                    result = currentLocator.MoveNext();
                    if (!result)
                    {
                        currentLocatorNode = currentLocatorNode.NextSibling;
                        // On a comment sibling the old, exhausted locator stays current, and the
                        // loop simply advances again.
                        if (currentLocatorNode != null && currentLocatorNode.NodeType != XmlNodeType.Comment)
                        {
                            currentLocator = scriptLocatorFactory.GetScriptLocator(
                                fileSystem, projectDirectory, currentLocatorNode);
                            result = currentLocator.MoveNext();
                        }
                    }
                } while (currentLocatorNode != null && !result);
            }

            return result;
        }

        public ScriptInstance GetCurrent()
        {
            if (currentLocator == null)
            {
                throw new InvalidOperationException("GetCurrent must be preceded by a successful call to MoveNext");
            }

            return currentLocator.GetCurrentScriptInstance();
        }

        /// <summary>
        /// Clearing both fields makes the next MoveNext start again from the first child with newly
        /// created locators.
        /// </summary>
        public void Reset()
        {
            currentLocatorNode = null;
            currentLocator = null;
        }
    }
}
