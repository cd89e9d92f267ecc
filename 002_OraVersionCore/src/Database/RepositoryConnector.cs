/*
 * Tracks applied scripts in an OV$REPO table in the connected schema. It detects the table and
 * compares its recorded version with the client's, creates the table from SQL scripts embedded in
 * the assembly, takes and releases a named DBMS_LOCK lock, and reads or writes one row per project
 * and relative path. CheckRepository or CreateRepository has to run after connecting, because the
 * change-tracking methods refuse to work until repoState holds an acceptable value. Disconnect
 * puts repoState back to Unknown.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Oracle.DataAccess.Client;
using OraVersion.Core.Common;
using OraVersion.Core.Executor;

namespace OraVersion.Core.Database
{
    internal sealed class RepositoryConnector : DatabaseConnectorBase, IRepositoryConnector
    {
        private Version repoVersion = null;
        private RepositoryState repoState = RepositoryState.Unknown;

        public RepositoryConnector(IConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }

        public override void Disconnect()
        {
            base.Disconnect();
            repoVersion = null;
            repoState = RepositoryState.Unknown;
        }

        /// <summary>
        /// Looks for OV$REPO in user_tables and compares CLIENT_REPOSITORY_VERSION with the highest
        /// clientVersion stored under the repository's own project UID, caching the outcome in
        /// repoState.
        /// </summary>
        public RepositoryState CheckRepository()
        {
            AssertConnected();

            bool tableExists;

            using (OracleCommand command = conn.CreateCommand())
            {
                command.CommandText = @"
select decode(count(*), 0, 'false', 'true')
  from user_tables
 where table_name = 'OV$REPO'
";
                tableExists = Convert.ToBoolean(command.ExecuteScalar());

                if (tableExists)
                {
                    command.CommandText = @"
select max(clientVersion) as repoVersion
  from ov$repo
 where projectUID = 'OV$ORAVERSION_REPO'
";
                    repoVersion = new Version(command.ExecuteScalar().ToString());
                    // With a client version of 1.2 and a stored maximum of 1.1, CompareTo is
                    // positive and the state is Compatible; a stored 1.3 gives VersionTooNew.
                    int compareResult = OraVersionExecutor.CLIENT_REPOSITORY_VERSION.CompareTo(repoVersion);

                    if (compareResult == 0)
                    {
                        repoState = RepositoryState.Identical;
                    }
                    else if (compareResult > 0)
                    {
                        repoState = RepositoryState.Compatible;
                    }
                    else
                    {
                        repoState = RepositoryState.VersionTooNew;
                    }

                }
                else
                {
                    repoState = RepositoryState.NonExistent;
                }
            }

            return repoState;
        }

        /// <summary>
        /// Creates the table and inserts the version row from two embedded scripts, then reruns
        /// CheckRepository so repoState reflects the new table.
        /// </summary>
        public RepositoryState CreateRepository()
        {
            AssertConnected();

            // Trailing semicolons are stripped because a single statement passed to OracleCommand
            // fails with ORA-00911 when it ends with one.
            string createTableSql = GetEmbeddedResourceContents("OraVersion.Core.Scripts.tabs.repo.sql").TrimEnd(';');
            string insertVersionSql = GetEmbeddedResourceContents("OraVersion.Core.Scripts.versions.0_1_0.sql").TrimEnd(';');

            using (OracleCommand command = conn.CreateCommand())
            {
                command.CommandText = createTableSql;
                command.ExecuteNonQuery();

                command.CommandText = insertVersionSql;
                // With BindByName the parameter is matched to the statement by its name,
                // clientVersion, not by position.
                command.BindByName = true;
                command.Parameters.Add("clientVersion", OraVersionExecutor.CLIENT_REPOSITORY_VERSION_STRING);
                command.ExecuteNonQuery();
            }

            return CheckRepository();
        }

        public RepositoryState UpgradeRepository(Version specificVersion = null)
        {
            AssertConnected();

            throw new NotImplementedException();
        }

        public RepositoryState DowngradeRepository(Version specificVersion)
        {
            AssertConnected();

            throw new NotImplementedException();
        }

        /// <summary>
        /// Requests the named lock in DBMS_LOCK's default exclusive mode, waiting up to 10 seconds.
        /// Result 0 (granted) and 4 (already held by this session) count as success, and any other
        /// result raises ORA-20100. The lock is not released on commit, so it lasts until
        /// ReleaseRepositoryLock runs or the session ends.
        /// </summary>
        public void AcquireRepositoryLock()
        {
            AssertConnected();

            using (OracleCommand command = conn.CreateCommand())
            {
                command.CommandText = @"
declare
  vLockHandle varchar2(128);
  vResult     integer;
begin
  dbms_lock.allocate_unique(
    lockname   => 'ORAVERSION_REPO_LOCK',
    lockhandle => vLockHandle);
  vResult := dbms_lock.request(
    lockhandle => vLockHandle,
    timeout    => 10);
  
  if vResult not in (0, 4) then
    raise_application_error(-20100, 'Could not acquire repository lock. Result code: ' || vResult);
  end if;
end;
";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// allocate_unique returns the same handle for the same name, so this releases the lock
        /// taken by AcquireRepositoryLock; any non-zero result, such as for a lock this session
        /// does not hold, raises ORA-20101.
        /// </summary>
        public void ReleaseRepositoryLock()
        {
            AssertConnected();

            using (OracleCommand command = conn.CreateCommand())
            {
                command.CommandText = @"
declare
  vLockHandle varchar2(128);
  vResult     integer;
begin
  dbms_lock.allocate_unique(
    lockname   => 'ORAVERSION_REPO_LOCK',
    lockhandle => vLockHandle);
  vResult := dbms_lock.release(
    lockhandle => vLockHandle);
  
  if vResult not in (0) then
    raise_application_error(-20101, 'Could not release repository lock. Result code: ' || vResult);
  end if;
end;
";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns true when there is no row, or a row with a null hash, because the script has
        /// never been recorded. For an existing row it returns false, unless runOnChange is set;
        /// then it returns true only when the new hash differs byte for byte from the stored one.
        /// </summary>
        public bool ChangeNeedsToBeApplied(ProjectUid projectUid, string relativePath, byte[] hashValue, bool runOnChange = false)
        {
            AssertAcceptableRepository();

            bool result;

            using (OracleCommand command = conn.CreateCommand())
            {
                command.CommandText = @"
select hashValue
  from ov$repo
 where projectUID = :iProjectUID
   and relativePath = :iRelativePath
";
                command.BindByName = true;
                command.Parameters.Add("iProjectUID", projectUid.ToString());
                command.Parameters.Add("iRelativePath", relativePath);

                // ExecuteScalar gives null for no row and DBNull for a null column, and the as
                // cast maps both to null.
                byte[] storedHashValue = command.ExecuteScalar() as byte[];

                if (storedHashValue != null)
                {
                    result = runOnChange ? !hashValue.SequenceEqual(storedHashValue) : false;
                }
                else
                {
                    result = true;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Upserts the tracking row for a script. An existing row keeps its sequence number and
        /// gets the current client version, timestamp and hash; a new row gets the next sequence
        /// number within its project.
        /// </summary>
        public void RecordAppliedChange(ProjectUid projectUid, string relativePath, byte[] hashValue)
        {
            AssertAcceptableRepository();

            using (OracleCommand command = conn.CreateCommand())
            {
                command.CommandText = @"
select sequenceNum
  from ov$repo
 where projectUID = :iProjectUID
   and relativePath = :iRelativePath
";
                command.BindByName = true;
                command.Parameters.Add("iProjectUID", projectUid.ToString());
                command.Parameters.Add("iRelativePath", relativePath);

                long sequenceNum = -1;

                OracleDataReader reader = command.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        sequenceNum = reader["sequenceNum"].As<long>(0);
                        // The reader has to be closed before the same command gets new text and
                        // parameters and executes again.
                        reader.Close();

                        command.CommandText = @"
update ov$repo
   set clientVersion = :iClientVersion,
       dateApplied = systimestamp,
       hashValue = :iHashValue
 where projectUID = :iProjectUID
   and sequenceNum = :iSequenceNum
";
                        command.Parameters.Clear();
                        command.Parameters.Add("iProjectUID", projectUid.ToString());
                        command.Parameters.Add("iSequenceNum", sequenceNum);
                        command.Parameters.Add("iClientVersion", OraVersionExecutor.CLIENT_REPOSITORY_VERSION_STRING);
                        command.Parameters.Add("iHashValue", hashValue);

                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        reader.Close();

                        // nvl covers a project with no rows yet: rows numbered 1 to 3 give 4,
                        // while no rows make max null and so give 1.
                        command.CommandText = @"
select nvl(max(sequenceNum) + 1, 1) as sequenceNum
  from ov$repo
 where projectUID = :iProjectUID
";
                        command.Parameters.Clear();
                        command.Parameters.Add("iProjectUID", projectUid.ToString());
                        reader = command.ExecuteReader();
                        if (reader.Read())
                        {
                            sequenceNum = reader["sequenceNum"].As<long>(0);
                        }
                        else
                        {
                            throw new InvalidDataException("Major failure. Contact developer.");
                        }
                        reader.Close();

                        command.CommandText = @"
insert into ov$repo (
  projectUID, relativePath, sequenceNum, clientVersion, hashValue
) values (
  :iProjectUID, :iRelativePath, :iSequenceNum, :iClientVersion, :iHashValue
)
";
                        // iProjectUID from the sequence query is still bound, so only the other
                        // four parameters are added.
                        command.Parameters.Add("iRelativePath", relativePath);
                        command.Parameters.Add("iSequenceNum", sequenceNum);
                        command.Parameters.Add("iClientVersion", OraVersionExecutor.CLIENT_REPOSITORY_VERSION_STRING);
                        command.Parameters.Add("iHashValue", hashValue);

                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// repoState, set only by CheckRepository (directly or through CreateRepository), must
        /// share at least one flag with RepositoryState.Acceptable.
        /// </summary>
        private void AssertAcceptableRepository()
        {
            AssertConnected();

            if ((repoState & RepositoryState.Acceptable) == 0)
            {
                throw new InvalidOperationException("The database repository version is non-existent or incompatible with this client");
            }
        }

        /// <summary>
        /// Reads a script compiled into this assembly as text; an unknown resource name yields a
        /// null stream, which the StreamReader constructor rejects with ArgumentNullException.
        /// </summary>
        private string GetEmbeddedResourceContents(string resourceName)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
