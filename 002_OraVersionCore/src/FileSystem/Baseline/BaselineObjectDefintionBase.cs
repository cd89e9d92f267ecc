using System.Collections.Generic;
using OraVersion.Core.Database;

namespace OraVersion.Core.FileSystem.Baseline
{
	/// <summary>
	/// Lists objects under their data dictionary type name and reads their source under the
	/// dbms_metadata type name, which is the same unless a second name is given.
	/// </summary>
	internal abstract class BaselineObjectDefintionBase
		: IBaselineObjectDefinition
	{
		protected readonly string objTypeName;

		protected readonly string objSourceTypeName;

		public BaselineObjectType ObjectType { get; private set; }

		public string PathTemplate { get; private set; }

		protected BaselineObjectDefintionBase(BaselineObjectType objectType, string pathTemplate, string objTypeName, string objSourceTypeName = null)
		{
			this.ObjectType = objectType;
			this.PathTemplate = pathTemplate;
			this.objTypeName = objTypeName;
			this.objSourceTypeName = objSourceTypeName ?? objTypeName;
		}

		public virtual IEnumerable<string> GetObjectNames(string schema, IBaselineConnector baselineConnector)
		{
			return baselineConnector.GetObjectNames(schema, this.objTypeName);
		}

		public virtual string GetObjectSource(string schema, string objectName, IBaselineConnector baselineConnector)
		{
			return baselineConnector.GetSourceCodeObject(schema, objectName, this.objSourceTypeName);
		}
	}
}
