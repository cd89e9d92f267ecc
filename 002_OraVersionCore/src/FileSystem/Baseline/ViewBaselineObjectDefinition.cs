/*
 * Definition for views, stored as Views/<name>.sql under the schema folder, with type VIEW.
 */
namespace OraVersion.Core.FileSystem.Baseline
{
	internal class ViewBaselineObjectDefinition
		: BaselineObjectDefintionBase
	{
		public ViewBaselineObjectDefinition()
			: base(BaselineObjectType.View,
				@"%PATH%/%SCHEMA%/Views/%OBJECTNAME%.sql",
				"VIEW")
		{ }
	}
}
