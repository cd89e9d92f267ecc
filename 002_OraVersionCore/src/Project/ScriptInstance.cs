using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
	/// <summary>
	/// One script of a project with the behaviour its locator gives it.
	/// </summary>
	internal class ScriptInstance
	{
		public IFileInfo FileInfo { get; private set; }

		public ErrorBehavior ErrorBehavior { get; private set; }

		public ExecuteBehavior ExecuteBehavior { get; private set; }

		public bool CompiledObject { get; private set; }

		public ScriptInstance(IFileInfo fileInfo, ErrorBehavior errorBehavior, ExecuteBehavior executeBehavior, bool compiledObject)
		{
			this.FileInfo = fileInfo;
			this.ErrorBehavior = errorBehavior;
			this.ExecuteBehavior = executeBehavior;
			this.CompiledObject = compiledObject;
		}
	}
}
