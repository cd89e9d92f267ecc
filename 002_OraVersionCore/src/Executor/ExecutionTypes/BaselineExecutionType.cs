/*
 * Dumps database object sources into files. It merges project and argument baseline settings, then
 * picks schemas: either every schema from the connection or the listed ones, minus exclusions in
 * both cases. For each schema and each selected single-flag object type, the type's definition
 * supplies object names and source. Each file path is built from the definition's template.
 */
using OraVersion.Core.FileSystem;
using OraVersion.Core.FileSystem.Baseline;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace OraVersion.Core.Executor.ExecutionTypes
{
	internal class BaselineExecutionType : ExecutionTypeBase
	{
		#region Properties

		/// <summary>
		/// Always true, since ExecuteInternal reads schema names, object names and source through
		/// baselineConnector.
		/// </summary>
		public override bool NeedsBaselineConnection
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Constructor(s)

		public BaselineExecutionType(IExecutionArguments arguments, IInputOutputCommunicator ioCommunicator, IFileSystem fileSystem)
			: base(arguments, ioCommunicator, fileSystem)
		{ }

		#endregion

		protected override void ExecuteInternal()
		{
			// Without a loaded project, a null settings node is passed alongside the argument
			// string.
			var baselineSettings = new BaselineSettings(versionProject == null ? null : versionProject.BaselineSettingsNode, arguments.BaselineSettingsString);

			IEnumerable<string> schemaNames;
			if (baselineSettings.AllSchemas)
			{
				schemaNames = baselineConnector.GetSchemaNames(baselineSettings.ExcludeSchemas);
			}
			else
			{
				schemaNames = baselineSettings.Schemas.Except(baselineSettings.ExcludeSchemas);
			}
			foreach (var schemaName in schemaNames)
			{
				// ObjectTypes is a flag mask, and only single-bit types within it are dumped, so
				// combined enum members never cause a second dump of the same objects.
				foreach (var objType in GetIndividualBaselineObjectTypes().Where(ot => (baselineSettings.ObjectTypes & ot) != 0))
				{
					var objectDefinition = BaselineObjectDefinition.GetObjectDefinition(objType);

					var objectNames = objectDefinition.GetObjectNames(schemaName, this.baselineConnector);
					foreach (var objectName in objectNames)
					{
						ioCommunicator.Write(String.Format("  Dumping {0} {1}.{2}...", objType, schemaName, objectName));
						var source = objectDefinition.GetObjectSource(schemaName, objectName, baselineConnector);
						var path = InsertSubstitutionsInPathTemplate(objectDefinition.PathTemplate,
							new Dictionary<string, string>()
							{
								{ "path", baselineSettings.BasePath },
								{ "schema", schemaName },
								{ "objectname", GetFileSystemObjectName(objectName) },
							});

						fileSystem.WriteFile(fileSystem.GetFileInfo(path), source, false);

						ioCommunicator.WriteLine(" Done.");
					}
				}
			}

		}

		/// <summary>
		/// Replaces each invalid file-name character, and also '$', with 'X'; for example "BIN$A/B"
		/// becomes "BINXAXB".
		/// </summary>
		private string GetFileSystemObjectName(string objectName)
		{
			foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
			{
				objectName = objectName.Replace(invalidFileNameChar, 'X');
			}
			objectName = objectName.Replace('$', 'X');

			return objectName;
		}

		private string InsertSubstitutionsInPathTemplate(string pathTemplate, Dictionary<string, string> subs)
		{
			string result = pathTemplate;
			foreach (var sub in subs)
			{
				// Placeholders such as %schema% match case-insensitively, and every intermediate
				// result is expanded by Path.GetFullPath, so a relative template resolves against
				// the current directory.
				result = Path.GetFullPath(Regex.Replace(result, "%" + sub.Key + "%", sub.Value, RegexOptions.IgnoreCase));
			}
			return result;
		}

		private static IEnumerable<BaselineObjectType> GetIndividualBaselineObjectTypes()
		{
			var individualTypes = new List<BaselineObjectType>();
			foreach (var objType in Enum.GetValues(typeof(BaselineObjectType)).Cast<BaselineObjectType>())
			{
				// Keeps nonzero values with exactly one bit set: 4 gives 4 & 3 = 0 and is kept,
				// while 6 gives 6 & 5 = 4 and is skipped.
				if (objType != 0 && (objType & (objType - 1)) == 0)
				{
					individualTypes.Add(objType);
				}
			}
			return individualTypes;
		}

	}
}
