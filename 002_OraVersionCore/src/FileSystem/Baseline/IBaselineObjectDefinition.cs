/*
 * Describes one baseline object kind: its type, a path template, and how to list its objects and
 * fetch their source. Both lookups go through a baseline connector passed in on each call.
 */
namespace OraVersion.Core.FileSystem.Baseline
{
    using System.Collections.Generic;

    using OraVersion.Core.Database;

    internal interface IBaselineObjectDefinition
    {
        BaselineObjectType ObjectType { get; }

        string PathTemplate { get; }

        IEnumerable<string> GetObjectNames(string schema, IBaselineConnector baselineConnector);

        string GetObjectSource(string schema, string objectName, IBaselineConnector baselineConnector);
    }
}
