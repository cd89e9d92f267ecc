namespace OraVersion.Core.FileSystem.Baseline
{
	/// <summary>
	/// Sequences use the default source retrieval from the base class.
	/// </summary>
	internal class SequenceBaselineObjectDefinition
		: BaselineObjectDefintionBase
	{
		public SequenceBaselineObjectDefinition()
			: base(BaselineObjectType.Sequence,
				@"%PATH%/%SCHEMA%/Sequences/%OBJECTNAME%.sql",
				"SEQUENCE")
		{ }
	}
}
