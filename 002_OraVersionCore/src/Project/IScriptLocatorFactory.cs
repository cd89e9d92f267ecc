/*
 * Builds a script locator from a file system, the project directory and an XML node.
 */
namespace OraVersion.Core.Project
{
    using System.Xml;

    using OraVersion.Core.FileSystem;

    internal interface IScriptLocatorFactory
    {
        IScriptLocator GetScriptLocator(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node);
    }
}
