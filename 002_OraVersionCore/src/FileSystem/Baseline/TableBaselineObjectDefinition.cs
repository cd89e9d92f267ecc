/*
 * Definition for tables, stored as Tables/<name>.sql. It overrides source retrieval to use the
 * connector's table method, which also appends the DDL of the table's indexes.
 */
using OraVersion.Core.Database;

namespace OraVersion.Core.FileSystem.Baseline
{
	internal class TableBaselineObjectDefinition
		: BaselineObjectDefintionBase
	{
		public TableBaselineObjectDefinition()
			: base(BaselineObjectType.Table,
				@"%PATH%/%SCHEMA%/Tables/%OBJECTNAME%.sql",
				"TABLE")
		{ }

		public override string GetObjectSource(string schema, string objectName, IBaselineConnector baselineConnector)
		{
			return baselineConnector.GetTableSourceCodeObject(schema, objectName);
		}
	}
}
