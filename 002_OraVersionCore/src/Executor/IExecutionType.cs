/*
 * A runnable mode that declares which resources it needs through the Needs flags. A caller hands
 * those resources over through the write-only setters, then calls Execute.
 */
namespace OraVersion.Core.Executor
{
    using OraVersion.Core.Database;
    using OraVersion.Core.Project;

    internal interface IExecutionType
    {
        bool NeedsBaselineConnection { get; }

        bool NeedsRepositoryConnection { get; }

        bool NeedsSqlPlusConnection { get; }

        bool NeedsVersionProject { get; }

        IBaselineConnector BaselineConnector { set; }

        IRepositoryConnector RepositoryConnector { set; }

        IApplyConnector SqlPlusConnector { set; }

        IVersionProject VersionProject { set; }

        void Execute();
    }
}
