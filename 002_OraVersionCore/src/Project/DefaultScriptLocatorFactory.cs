/*
 * Factory that wraps a script-locator XML node in a ScriptLocator, whose constructor picks the
 * location strategy.
 */
using OraVersion.Core.FileSystem;
using System.Xml;

namespace OraVersion.Core.Project
{
	internal class DefaultScriptLocatorFactory
		: IScriptLocatorFactory
	{
		public IScriptLocator GetScriptLocator(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node)
		{
			return new ScriptLocator(fileSystem, projectDirectory, node);
		}
	}
}
