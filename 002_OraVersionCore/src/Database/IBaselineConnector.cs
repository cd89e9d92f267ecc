/*
 * Reads schema names, object names and object source text from a database, and inherits its
 * connection life cycle from IDatabaseConnectorBase.
 */
namespace OraVersion.Core.Database
{
    using System.Collections.Generic;

    internal interface IBaselineConnector : IDatabaseConnectorBase
    {
        IEnumerable<string> GetSchemaNames(IEnumerable<string> excludeList = null);
        IEnumerable<string> GetObjectNames(string schema, string objectType);
        string GetSourceCodeObject(string schema, string objectName, string objectType);
        string GetTriggerSourceCodeObject(string schema, string objectName, string objectType);
        /// <summary>
        /// Table source takes no object type, unlike the other two source getters.
        /// </summary>
        string GetTableSourceCodeObject(string schema, string objectName);
    }
}
