/*
 * Common base for script location strategies. It checks and stores the file system and project
 * directory, and by default reports that it finds files rather than full script instances. A
 * subclass that returns true from RetrievesFullScriptInstance must also override
 * GetCurrentScriptInstance, because the base version always throws.
 */
using System;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
	internal abstract class ScriptLocationStrategyBase
		: IScriptLocationStrategy
	{
		protected readonly IDirectoryInfo projectDirectory;

		protected readonly IFileSystem fileSystem;

		public abstract bool MoveNext();

		public abstract IFileInfo GetCurrentScriptFile();

		public virtual bool RetrievesFullScriptInstance
		{
			get
			{
				return false;
			}
		}

		public ScriptLocationStrategyBase(IFileSystem fileSystem, IDirectoryInfo projectDirectory)
		{
			if(projectDirectory == null)
			{
				throw new ArgumentNullException("projectDirectory");
			}

			if(fileSystem == null)
			{
				throw new ArgumentNullException("fileSystem");
			}

			this.projectDirectory = projectDirectory;
			this.fileSystem = fileSystem;
		}

		public virtual ScriptInstance GetCurrentScriptInstance()
		{
			throw new InvalidOperationException("Does not support retrieving a full script instance");
		}
	}
}
