/*
 * Typed properties carry the connection strings, project identifier, execution type and count; any
 * other setting goes through the string-keyed indexer.
 */
using System.Collections.Generic;

namespace OraVersion.Core.Executor
{
    /// <summary>
    /// The settings of one run; values with no dedicated property are kept by key.
    /// </summary>
    public class ExecutionArguments : IExecutionArguments
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public string BaselineConnectionString { get; set; }

        public string BaselineSettingsString { get; set; }

        public long Count { get; set; }

        public ExecutionType ExecutionType { get; set; }

        public string ProjectFileIdentifier { get; set; }

        public string RepositoryConnectionString { get; set; }

        public string SqlPlusConnectionString { get; set; }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public object this[string index]
        {
            // Reading a key that was never set throws KeyNotFoundException, so check ContainsKey
            // first; keys compare case-sensitively, and setting a key again overwrites it.
            get { return values[index]; }
            set { values[index] = value; }
        }
    }
}
