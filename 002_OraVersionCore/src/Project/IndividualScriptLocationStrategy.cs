/*
 * Location strategy for one script named by the path and name attributes of a node. It acts as a
 * one-step enumerator: the first MoveNext returns true and every later call returns false. The
 * file path is built from the project directory, path and name.
 */
using System;
using System.Xml;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
	internal class IndividualScriptLocationStrategy
		: ScriptLocationStrategyBase
	{
		private const int BEGINNING_INDEX = 0;
		private const int SUCCESSFUL_INDEX = 1;

		/// <summary>
		/// Starts at 0 (BEGINNING_INDEX). Each MoveNext increments it, so it equals 1 only after
		/// the first call; GetCurrentScriptFile throws before that call and after any later one.
		/// </summary>
		private int index;

		private string path;

		private string name;

		public IndividualScriptLocationStrategy(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node)
			: base(fileSystem, projectDirectory)
		{
			if(node == null)
			{
				throw new ArgumentNullException("node");
			}

			// A missing or empty attribute becomes an empty string, so CombinePaths gives adjacent
			// separators, e.g. project dir "proj" and name "x.sql" give "proj//x.sql".
			this.path = ScriptLocator.GetAttributeStringValue(node, "path", string.Empty);
			this.name = ScriptLocator.GetAttributeStringValue(node, "name", string.Empty);
		}

		public override bool MoveNext()
		{
			return (++this.index) == IndividualScriptLocationStrategy.SUCCESSFUL_INDEX;
		}

		public override IFileInfo GetCurrentScriptFile()
		{
			if(this.index != IndividualScriptLocationStrategy.SUCCESSFUL_INDEX)
			{
				throw new InvalidOperationException("You must successfully call MoveNext() before getting the current script instance.");
			}

			return fileSystem.GetFileInfo(fileSystem.CombinePaths(this.projectDirectory.FullName, this.path, this.name));
		}
	}
}
