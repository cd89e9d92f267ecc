/*
 * Definition for triggers, stored as Triggers/<name>.pls. Source is fetched by the connector's
 * trigger method, which gets the inherited objSourceTypeName as the metadata object type.
 */
using OraVersion.Core.Database;

namespace OraVersion.Core.FileSystem.Baseline
{
	internal class TriggerBaselineObjectDefinition
		: BaselineObjectDefintionBase
	{
		public TriggerBaselineObjectDefinition()
			: base(BaselineObjectType.Trigger,
				@"%PATH%/%SCHEMA%/Triggers/%OBJECTNAME%.pls",
				"TRIGGER")
		{ }

		public override string GetObjectSource(string schema, string objectName, IBaselineConnector baselineConnector)
		{
			return baselineConnector.GetTriggerSourceCodeObject(schema, objectName, this.objSourceTypeName);
		}
	}
}
