/*
 * Runs the repository jobs through TestSite against a project that uses every locator kind and
 * checks which scripts each job lists or records. Listed turns a job's output into the ordered
 * list of pending scripts, which most assertions compare. Record stores rows in the REPO user's
 * ov$repo table and later previews compare the files against them, so within a test the order of
 * jobs matters. Further tests cover creating the repository, counts, the repository version check,
 * the repository lock and choosing a project from a file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Oracle.DataAccess.Client;
using OraVersion.Core.Common.Exceptions;
using OraVersion.Core.Database;
using OraVersion.Core.Executor;
using OraVersion.Core.FileSystem;
using Xunit;

namespace OraVersion.Tests
{
    /// <summary>preview, record, their counts and the repository upkeep, through OraVersionExecutor.</summary>
    public class RepositoryJobTests
    {
        private static string[] Listed(Communicator io)
        {
            // Each pending script is reported on a line holding its relative path in double
            // quotes, and the text between the first two quotes is taken; a trailing carriage
            // return from AppendLine does not disturb this.
            return io.Output.Split('\n').Where(l => l.Contains("needs to be applied")).Select(l => l.Split('"')[1]).ToArray();
        }

        /// <summary>A project using every kind of locator, with one script of each execute behaviour.</summary>
        private static string ExampleProject(TestSite site)
        {
            site.Write("seq/001.sql", "create table t1 (x number);");
            site.Write("seq/002.sql", "create table t2 (x number);");
            // 004 is never listed: with 003 missing, the sequence ends after 002.
            site.Write("seq/004.sql", "create table t4 (x number);");
            site.Write("views/v1.sql", "create or replace view v1 as select * from t1;");
            site.Write("data/always.sql", "delete from t1;");
            site.Write("child/c1.sql", "create table c1 (x number);");
            // The child project has its own uid, yet its script is reported relative to the
            // parent's folder, as child/c1.sql.
            site.Project("<script name=\"c1.sql\" />", "CHILD", "child/project.xml");
            // The comments between locators must be skipped; the sequence, the child script and
            // any locator without an execute attribute run only once, as the changed 001 shows
            // later.
            return site.Project("<sequence path=\"seq\" name=\"{0:000}.sql\" /><!-- a comment -->"
                + "<directory path=\"views\" name=\"*.sql\" execute=\"OnChange\" /><!-- a comment -->"
                + "<script path=\"data\" name=\"always.sql\" execute=\"Always\" />"
                + "<child path=\"child\" name=\"project.xml\" />");
        }

        [Fact]
        public void PreviewAsksToCreateRepositoryThenListsScriptsOfEveryLocator()
        {
            using (TestSite site = new TestSite())
            {
                // Giving the answer y makes the run interactive and accepts its single prompt, the
                // one asking to create the repository.
                Communicator io = site.Run(ExecutionType.Preview, ExampleProject(site), 0, "y");

                Assert.Equal(1, io.Prompts);
                Assert.Equal(new[] { "seq/001.sql", "seq/002.sql", "views/v1.sql", "data/always.sql", "child/c1.sql" }, Listed(io));
            }
        }

        [Fact]
        public void MissingRepositoryIsCreatedOnlyWhenAllowed()
        {
            using (TestSite site = new TestSite())
            {
                string project = ExampleProject(site);

                // Answering n leaves the repository uncreated: nothing is listed and REPO owns no
                // tables at all.
                Communicator refused = site.Run(ExecutionType.Record, project, 0, "n");
                Assert.Contains("was not created", refused.Output);
                Assert.Empty(Listed(refused));
                Assert.Equal(new[] { "false" }, site.Sql("REPO", "select decode(count(*), 0, 'false', 'true') as result from user_tables"));

                // A silent run, and a run without a communicator, create it without asking.
                Communicator silent = site.Run(ExecutionType.Preview, project);
                // Silent here means no answers were given, so the Communicator is not interactive
                // and no prompt is counted.
                Assert.Equal(0, silent.Prompts);
                Assert.Equal(5, Listed(silent).Length);
                // An executor built without a Communicator records into the OTHER user's
                // repository, again creating it without asking.
                new OraVersionExecutor(new ExecutionArguments { ExecutionType = ExecutionType.Record, ProjectFileIdentifier = project, RepositoryConnectionString = site.Connection("OTHER") }).Execute();
                // Six rows for five recorded scripts: the repository holds one row beyond the
                // scripts.
                Assert.Equal(new[] { "6" }, site.Sql("OTHER", "select count(*) as result from ov$repo"));
            }
        }

        [Fact]
        public void RecordedScriptsAreListedAgainOnlyWhenAlwaysOrChangedOnChange()
        {
            using (TestSite site = new TestSite())
            {
                string project = ExampleProject(site);
                Assert.Contains("Recording \"child/c1.sql\"... Done.", site.Run(ExecutionType.Record, project).Output);

                // After recording, only the Always script is pending.
                Assert.Equal(new[] { "data/always.sql" }, Listed(site.Run(ExecutionType.Preview, project)));

                // Changing the OnChange view lists it again, while changing the already recorded
                // sequence script does not.
                site.Write("views/v1.sql", "create or replace view v1 as select x from t1;");
                site.Write("seq/001.sql", "create table t1 (x number, y number);");
                Assert.Equal(new[] { "views/v1.sql", "data/always.sql" }, Listed(site.Run(ExecutionType.Preview, project)));

                // Recording again updates the stored hash in place.
                site.Run(ExecutionType.Record, project);
                Assert.Equal(new[] { "data/always.sql" }, Listed(site.Run(ExecutionType.Preview, project)));
                // Sequence number 3 is v1's place in the first record and is still there after the
                // second.
                Assert.Equal(new[] { "3" }, site.Sql("REPO", "select sequenceNum as result from ov$repo where relativePath = 'views/v1.sql'"));
            }
        }

        [Fact]
        public void CountsHandleOnlyThatManyPendingScripts()
        {
            using (TestSite site = new TestSite())
            {
                string project = ExampleProject(site);

                // A count of 1 lists only the first pending script in project order.
                Assert.Equal(new[] { "seq/001.sql" }, Listed(site.Run(ExecutionType.PreviewCount, project, 1)));
                site.Run(ExecutionType.RecordCount, project, 2);

                // Recording two took 001 and 002, so the last three scripts remain.
                Assert.Equal(new[] { "views/v1.sql", "data/always.sql", "child/c1.sql" }, Listed(site.Run(ExecutionType.Preview, project)));
            }
        }

        [Fact]
        public void RepositoryNewerThanClientIsRefused()
        {
            using (TestSite site = new TestSite())
            {
                string project = ExampleProject(site);
                // The first preview creates the repository, giving the insert below a table to go
                // into.
                site.Run(ExecutionType.Preview, project);
                // A row whose client version is above the client's own makes the next run refuse
                // with VersionTooNew.
                site.Sql("REPO", "insert into ov$repo (projectUID, relativePath, sequenceNum, clientVersion) values ('OV$ORAVERSION_REPO', 'versions/9.sql', 2, '00.02.00')");

                InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => site.Run(ExecutionType.Preview, project));
                Assert.Contains("VersionTooNew", error.Message);
            }
        }

        [Fact]
        public void RunWaitsForTheRepositoryLockThenFailsWithTheBlocksError()
        {
            using (TestSite site = new TestSite())
            using (RepositoryConnector holder = new RepositoryConnector(new ConnectionInfo(site.Connection("REPO"))))
            {
                string project = ExampleProject(site);
                holder.Connect();
                // A second connection holds the repository lock before the run starts.
                holder.AcquireRepositoryLock();

                Stopwatch waited = Stopwatch.StartNew();
                OracleException error = Assert.Throws<OracleException>(() => site.Run(ExecutionType.Preview, project));
                Assert.Equal("ORA-20100: Could not acquire repository lock. Result code: 1", error.Message);
                // The run waits between 10 and 30 seconds before the lock error reaches the test
                // as an OracleException.
                Assert.InRange(waited.Elapsed.TotalSeconds, 10, 30);

                holder.ReleaseRepositoryLock();
                Assert.Equal(5, Listed(site.Run(ExecutionType.Preview, project)).Length);
                // The run released its lock, so it can be taken again at once.
                holder.AcquireRepositoryLock();
            }
        }

        [Fact]
        public void ProjectFileRulesPickProjectByUidAndRejectBadFiles()
        {
            using (TestSite site = new TestSite())
            {
                site.Write("a.sql", "select 1 from dual;");
                site.Write("b.sql", "select 2 from dual;");
                string file = site.Write("two.xml", "<oraVersion><project uid=\"A\"><scriptLocators><script name=\"a.sql\" /></scriptLocators></project>"
                    + "<project uid=\"B\"><scriptLocators><script name=\"b.sql\" /></scriptLocators></project></oraVersion>");

                // Without a uid suffix the first project in the file is used.
                Assert.Equal(new[] { "a.sql" }, Listed(site.Run(ExecutionType.Preview, file)));
                // A [[uid]] suffix on the path picks the project with that uid; an unknown uid,
                // broken XML and an unknown onError value each throw their own exception.
                Assert.Equal(new[] { "b.sql" }, Listed(site.Run(ExecutionType.Preview, file + "[[B]]")));
                Assert.Throws<InvalidProjectFileException>(() => site.Run(ExecutionType.Preview, file + "[[C]]"));
                Assert.Throws<InvalidProjectFileException>(() => site.Run(ExecutionType.Preview, site.Write("broken.xml", "<oraVersion>")));
                Assert.Throws<InvalidEnumerationValueException>(() => site.Run(ExecutionType.Preview, site.Project("<script name=\"a.sql\" onError=\"Retry\" />")));
            }
        }
    }
}
