/*
 * Configures the PackageBody baseline type with a .pkb path template under Packages and two type
 * names.
 */
namespace OraVersion.Core.FileSystem.Baseline
{
    internal class PackageBodyBaselineObjectDefinition : BaselineObjectDefintionBase
    {
        public PackageBodyBaselineObjectDefinition() : base(BaselineObjectType.PackageBody, @"%PATH%/%SCHEMA%/Packages/%OBJECTNAME%.pkb", "PACKAGE BODY", "PACKAGE_BODY")
        {
        }
    }
}
