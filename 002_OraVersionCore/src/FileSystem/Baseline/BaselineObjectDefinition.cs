/*
 * Registry that maps each concrete baseline object type to one shared definition object. The
 * definition gives that type's file path pattern and how its source is fetched. The static
 * constructor fills the table once with eight instances, and GetObjectDefinition hands the same
 * instance to every caller.
 */
using System;
using System.Collections.Generic;

namespace OraVersion.Core.FileSystem.Baseline
{
	internal static class BaselineObjectDefinition
	{
		/// <summary>
		/// After the static constructor it holds exactly eight entries, and nothing else writes to
		/// it.
		/// </summary>
		private static Dictionary<BaselineObjectType, IBaselineObjectDefinition> objectDefinitions;

		static BaselineObjectDefinition()
		{
			BaselineObjectDefinition.objectDefinitions =
				new Dictionary<BaselineObjectType, IBaselineObjectDefinition>(8);

			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.Procedure, new ProcedureBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.Function, new FunctionBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.PackageSpec, new PackageSpecBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.PackageBody, new PackageBodyBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.Trigger, new TriggerBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.View, new ViewBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.Table, new TableBaselineObjectDefinition());
			BaselineObjectDefinition.objectDefinitions.Add(BaselineObjectType.Sequence, new SequenceBaselineObjectDefinition());
		}

		public static IBaselineObjectDefinition GetObjectDefinition(BaselineObjectType objectType)
		{
			// A BaselineObjectType value that is not registered above is rejected with
			// ArgumentOutOfRangeException, instead of the KeyNotFoundException the indexer would
			// raise.
			if(!BaselineObjectDefinition.objectDefinitions.ContainsKey(objectType))
			{
				throw new ArgumentOutOfRangeException("objectType", "Only concrete object types have an object definition");
			}

			return BaselineObjectDefinition.objectDefinitions[objectType];
		}
	}
}
