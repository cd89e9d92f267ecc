/*
 * Manages a repository: checking, creating, upgrading and downgrading it, each returning a
 * RepositoryState. It also offers a lock and per-script change tracking keyed by project, relative
 * path and hash.
 */
namespace OraVersion.Core.Database
{
    using System;

    using OraVersion.Core.Common;

    internal interface IRepositoryConnector : IDatabaseConnectorBase
    {
        RepositoryState CheckRepository();

        RepositoryState CreateRepository();

        RepositoryState UpgradeRepository(Version specificVersion = null);

        /// <summary>
        /// Unlike upgrade, downgrade has no default and needs an explicit target version.
        /// </summary>
        RepositoryState DowngradeRepository(Version specificVersion);

        void AcquireRepositoryLock();

        void ReleaseRepositoryLock();

        bool ChangeNeedsToBeApplied(ProjectUid projectUid, string relativePath, byte[] hashValue, bool runOnChange = false);

        void RecordAppliedChange(ProjectUid projectUid, string relativePath, byte[] hashValue);
    }
}
