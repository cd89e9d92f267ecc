/*
 * Mutable argument set for a run: connection strings, settings, project file, mode and count.
 */
namespace OraVersion.Core.Executor
{
    internal interface IExecutionArguments
    {
        string BaselineConnectionString { get; set; }

        string BaselineSettingsString { get; set; }

        bool ContainsKey(string key);

        long Count { get; set; }

        ExecutionType ExecutionType { get; set; }

        string ProjectFileIdentifier { get; set; }

        string RepositoryConnectionString { get; set; }

        string SqlPlusConnectionString { get; set; }

        /// <summary>
        /// The keyed indexer together with ContainsKey holds further values; they come back as
        /// object, so callers must cast them.
        /// </summary>
        object this[string index] { get; set; }
    }
}
