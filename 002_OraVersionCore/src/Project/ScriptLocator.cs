/*
 * Turns one XML script-locator node into an enumerator of ScriptInstance objects. The node name
 * picks the strategy that finds the files. The onError, execute and compiledObject attributes on
 * the node become defaults applied to every file that strategy yields. Callers call MoveNext, then
 * GetCurrentScriptInstance. Strategies that build full instances themselves bypass these defaults.
 * The static attribute readers are also used by the strategies.
 */
using System;
using System.Xml;
using OraVersion.Core.Common.Exceptions;
using OraVersion.Core.FileSystem;

namespace OraVersion.Core.Project
{
	internal class ScriptLocator
		: IScriptLocator
	{
		private readonly IScriptLocationStrategy strategy;

		public ErrorBehavior ErrorBehavior { get; private set; }

		public ExecuteBehavior ExecuteBehavior { get; private set; }

		public bool CompiledObject { get; private set; }

		public ScriptLocator(IFileSystem fileSystem, IDirectoryInfo projectDirectory, XmlNode node)
		{
			if(node == null)
			{
				throw new ArgumentNullException("node");
			}

			// Comment nodes are rejected with a specific message; otherwise their name "#comment"
			// would reach the default branch and be reported as an unknown locator name.
			if(node.NodeType == XmlNodeType.Comment)
			{
				throw new ArgumentException("ScriptLocators cannot be created from XML comment nodes", "node");
			}

			switch(node.Name)
			{
				case "script":
					this.strategy = new IndividualScriptLocationStrategy(fileSystem, projectDirectory, node);
					break;
				case "sequence":
					this.strategy = new SequentialScriptLocationStrategy(fileSystem, projectDirectory, node);
					break;
				case "child":
					this.strategy = new NestedScriptLocationStrategy(fileSystem, projectDirectory, node);
					break;
				case "directory":
					this.strategy = new DirectoryScriptLocationStrategy(fileSystem, projectDirectory, node);
					break;
				default:
					throw new InvalidScriptLocatorNodeNameException(node.Name);
			}

			// Runs after the strategy is built, so a strategy constructor that throws stops
			// construction before the attributes are read.
			this.SetProperties(node);
		}

		/// <summary>
		/// Takes a ready-made strategy without null checks; a null node gives the default
		/// behaviours, because the attribute readers accept a null node.
		/// </summary>
		internal ScriptLocator(IScriptLocationStrategy strategy, XmlNode node)
		{
			this.strategy = strategy;
			this.SetProperties(node);
		}

		public static T GetAttributeEnumValue<T>(XmlNode node, string attributeName, T defaultValue)
			where T : struct
		{
			T retVal;
			
			if(node != null && node.Attributes != null && node.Attributes[attributeName] != null)
			{
				// Parsing ignores case, so "abort" gives Abort; text that does not parse raises
				// InvalidEnumerationValueException.
				if(!Enum.TryParse<T>(node.Attributes[attributeName].Value, true, out retVal))
				{
					throw new InvalidEnumerationValueException(typeof(T), node.Attributes[attributeName].Value);
				}
			}
			else
			{
				retVal = defaultValue;
			}

			return retVal;
		}

		public static bool GetAttributeBooleanValue(XmlNode node, string attributeName, bool defaultValue)
		{
			bool retVal;

			if(node != null && node.Attributes != null && node.Attributes[attributeName] != null)
			{
				// Convert.ToBoolean accepts "true" or "false" in any case; other text such as
				// "yes" throws FormatException.
				retVal = Convert.ToBoolean(node.Attributes[attributeName].Value);
			}
			else
			{
				retVal = defaultValue;
			}

			return retVal;
		}

		public static string GetAttributeStringValue(XmlNode node, string attributeName, string defaultValue)
		{
			string retVal;

			if(node != null && node.Attributes != null && node.Attributes[attributeName] != null)
			{
				retVal = node.Attributes[attributeName].Value;
				// An attribute that is present but empty counts as missing and returns the
				// default.
				if(string.IsNullOrEmpty(retVal))
				{
					retVal = defaultValue;
				}
			}
			else
			{
				retVal = defaultValue;
			}

			return retVal;
		}

		public bool MoveNext()
		{
			return this.strategy.MoveNext();
		}

		public ScriptInstance GetCurrentScriptInstance()
		{
			// Strategies that build complete instances supply them directly; otherwise the bare
			// file is wrapped with this node's behaviours.
			if(this.strategy.RetrievesFullScriptInstance)
			{
				return this.strategy.GetCurrentScriptInstance();
			}

			return new ScriptInstance(this.strategy.GetCurrentScriptFile(),
				this.ErrorBehavior,
				this.ExecuteBehavior,
				this.CompiledObject);
		}

		private void SetProperties(XmlNode node)
		{
			this.ErrorBehavior = ScriptLocator.GetAttributeEnumValue(node, "onError", ErrorBehavior.Abort);
			this.ExecuteBehavior = ScriptLocator.GetAttributeEnumValue(node, "execute", ExecuteBehavior.Once);
			this.CompiledObject = ScriptLocator.GetAttributeBooleanValue(node, "compiledObject", false);
		}
	}
}
