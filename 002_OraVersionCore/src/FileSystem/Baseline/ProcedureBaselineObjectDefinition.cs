/*
 * Configures the Procedure baseline type with a .pls path template under Procedures and one type
 * name.
 */
namespace OraVersion.Core.FileSystem.Baseline
{
    internal class ProcedureBaselineObjectDefinition : BaselineObjectDefintionBase
    {
        public ProcedureBaselineObjectDefinition() : base(BaselineObjectType.Procedure, @"%PATH%/%SCHEMA%/Procedures/%OBJECTNAME%.pls", "PROCEDURE")
        {
        }
    }
}
