/*
 * Definition for package specifications, stored as Packages/<name>.pks under the schema folder,
 * with the type names PACKAGE and PACKAGE_SPEC.
 */
namespace OraVersion.Core.FileSystem.Baseline
{
	internal class PackageSpecBaselineObjectDefinition
		: BaselineObjectDefintionBase
	{
		public PackageSpecBaselineObjectDefinition()
			: base(BaselineObjectType.PackageSpec,
				@"%PATH%/%SCHEMA%/Packages/%OBJECTNAME%.pks",
				"PACKAGE",
				"PACKAGE_SPEC")
		{ }
	}
}
