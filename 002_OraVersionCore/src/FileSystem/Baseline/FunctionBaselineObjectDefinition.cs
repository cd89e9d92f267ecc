namespace OraVersion.Core.FileSystem.Baseline
{
    /// <summary>
    /// Baseline definition that writes each function under its schema's Functions folder with a
    /// .pls extension.
    /// </summary>
    internal class FunctionBaselineObjectDefinition : BaselineObjectDefintionBase
    {
        public FunctionBaselineObjectDefinition() : base(BaselineObjectType.Function, @"%PATH%/%SCHEMA%/Functions/%OBJECTNAME%.pls", "FUNCTION")
        {
        }
    }
}
