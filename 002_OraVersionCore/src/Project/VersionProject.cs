/*
 * Loads a project definition from an XML file and selects one /oraVersion/project element: either
 * the first, or the one whose uid attribute matches. The identifier may carry the uid as a suffix
 * in double brackets. The second constructor builds that string from a file and uid and delegates
 * to the first. The chosen element supplies ProjectUid and the scriptLocators node for Scripts,
 * and baselineSettings is looked up again on each access.
 */
using OraVersion.Core.Common;
using OraVersion.Core.FileSystem;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace OraVersion.Core.Project
{
	internal class VersionProject
		: IVersionProject
	{
		public ProjectUid ProjectUid { get; private set; }

		private IFileInfo projectFileInfo;
		public IDirectoryInfo ProjectBaseDirectory { get { return projectFileInfo.DirectoryInfo; } }

		public ScriptLocatorContainer Scripts { get; private set; }

		private XmlDocument document;
		private XmlNode projectNode;
		public XmlNode BaselineSettingsNode
		{
			get
			{
				return projectNode.SelectSingleNode("baselineSettings");
			}
		}

		public VersionProject(IFileSystem fileSystem, string projectFileIdentifier)
		{
			if(fileSystem == null)
			{
				throw new ArgumentNullException("fileSystem");
			}

			IFileInfo fileInfo;

			string projectUid = null;

			// Example: "C:\p\proj.xml[[main]]" gives file C:\p\proj.xml and uid main. The uid must
			// end the string and contain no whitespace; otherwise the whole text is treated as the
			// path.
			Regex uidRegEx = new Regex(@"(.+)\[\[(\S+)\]\]$");
			Match match = uidRegEx.Match(projectFileIdentifier);

			if(match.Success)
			{
				fileInfo = fileSystem.GetFileInfo(match.Groups[1].Value);
				projectUid = match.Groups[2].Value;
			}
			else
			{
				fileInfo = fileSystem.GetFileInfo(projectFileIdentifier);
			}

			this.projectFileInfo = fileInfo;
			document = new XmlDocument();

			try
			{
				using(Stream projectStream = fileSystem.GetFileStream(fileInfo))
				{
					document.Load(projectStream);
				}
			}
			catch(Exception e)
			{
				// Any failure to open or parse the file is rethrown with the file path, keeping
				// the cause as the inner exception.
				throw new InvalidProjectFileException(fileInfo.FullName, e);
			}

			if(string.IsNullOrWhiteSpace(projectUid))
			{
				projectNode = document.SelectSingleNode("/oraVersion/project");
			}
			else
			{
				foreach(XmlNode candidate in document.SelectNodes("/oraVersion/project"))
				{
					// When a uid is given, the first project element whose uid matches it exactly
					// is used; with no match projectNode stays null.
					if(candidate.Attributes != null && candidate.Attributes["uid"] != null && candidate.Attributes["uid"].Value == projectUid)
					{
						projectNode = candidate;
						break;
					}
				}
			}

			if(projectNode == null)
			{
				throw new InvalidProjectFileException();
			}

			// The selected element must carry a uid attribute.
			this.ProjectUid = (ProjectUid) (projectNode.Attributes["uid"].Value);

			this.Scripts = new ScriptLocatorContainer(fileSystem,
				fileInfo.DirectoryInfo,
				projectNode.SelectSingleNode("scriptLocators"));
		}

		public VersionProject(IFileSystem fileSystem, IFileInfo projectFileInfo, string projectUID = null)
			:
			this(fileSystem, string.IsNullOrWhiteSpace(projectUID) ? projectFileInfo.FullName : projectFileInfo.FullName + "[[" + projectUID + "]]")
		{ }
	}
}
