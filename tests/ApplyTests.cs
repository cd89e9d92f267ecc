/*
 * Writes script files into a TestSite, runs apply and applyCount, and drives the SQL*Plus
 * connector directly. Each test then checks the printed output and also queries the APP schema and
 * the ov$repo table of REPO for the resulting state. The first two tests go through site.Run with
 * a project built from sequence or script entries. The third reuses one SqlPlusConnector across
 * several scripts and passes an ErrorBehavior on each call.
 */
using OraVersion.Core.Database;
using OraVersion.Core.Executor;
using OraVersion.Core.FileSystem;
using Xunit;

namespace OraVersion.Tests
{
    /// <summary>apply and applyCount through OraVersionExecutor, and the SQL*Plus connector's rules.</summary>
    public class ApplyTests
    {
        /// <summary>
        /// Returns the names of tables starting with t as one comma-joined row in name order, for
        /// example "t_after_a,t_b", so one Assert.Equal compares the whole set. It reads
        /// sqlite_master because each schema is a SQLite file.
        /// </summary>
        private const string Tables = "select group_concat(name) as result from (select name from sqlite_master where type = 'table' and name like 't%' order by name)";

        [Fact]
        public void ApplyRunsPendingScriptsInTargetSchemaAndRecordsThem()
        {
            using (TestSite site = new TestSite())
            {
                site.Write("s/001.sql", "create table t1 (x number);\ninsert into t1 (x) values (1);\n");
                site.Write("s/002.sql", "create or replace procedure p1 as\nbegin\n  null;\nend;\n/\n");
                // With the name format {0:000}, sequence numbers 1 and 2 give "001.sql" and
                // "002.sql", the two files written above.
                string project = site.Project("<sequence path=\"s\" name=\"{0:000}.sql\" />");

                // A count of 1 applies only the first pending script, which leaves 002.sql for the
                // later Apply.
                Assert.Contains("Applying \"s/001.sql\"... Done.", site.Run(ExecutionType.ApplyCount, project, 1).Output);
                Assert.Equal(new[] { "t1" }, site.Sql("APP", Tables));
                Assert.Equal(new[] { "s/001.sql" }, site.Sql("REPO", "select relativePath as result from ov$repo where projectUID = 'TEST'"));

                Assert.Contains("Applying \"s/002.sql\"... Done.", site.Run(ExecutionType.Apply, project).Output);
                Assert.Equal(new[] { "P1" }, site.Sql("APP", "select object_name as result from all_objects where owner = 'APP' and object_type = 'PROCEDURE'"));
                // Both scripts are now recorded in ov$repo, so a further Apply has nothing pending
                // and prints no Applying line.
                Assert.DoesNotContain("Applying", site.Run(ExecutionType.Apply, project).Output);
            }
        }

        [Fact]
        public void FailedScriptStopsAnAbortingApplyAndStaysUnrecorded()
        {
            using (TestSite site = new TestSite())
            {
                site.Write("a.sql", "insert into missing (x) values (1);\ncreate table t_after_a (x number);\n");
                site.Write("b.sql", "create table t_b (x number);\n");
                site.Write("c.sql", "create table t_c (x number);\n");
                // The onError="Continue" on a.sql lets apply go past its failure to b.sql. The
                // second b.sql entry, with execute="Always", runs that script again. This run
                // fails and has no such option, so the apply aborts.
                string project = site.Project("<script name=\"a.sql\" onError=\"Continue\" /><script name=\"b.sql\" /><script name=\"b.sql\" execute=\"Always\" /><script name=\"c.sql\" />");

                string output = site.Run(ExecutionType.Apply, project).Output;

                Assert.Contains("Applying \"a.sql\"... ***FAILED***.\nSQL*Plus output:", output);
                Assert.Contains("ORA-00942: table or view does not exist", output);
                Assert.Contains("Aborting apply due to error.", output);
                // b.sql ran once, failed the second time (its table exists), and c.sql never ran.
                Assert.Equal(new[] { "t_after_a,t_b" }, site.Sql("APP", Tables));
                Assert.Equal(new[] { "1" }, site.Sql("REPO", "select count(*) as result from ov$repo where projectUID = 'TEST'"));
            }
        }

        [Fact]
        public void ConnectorStopsAtFirstErrorOnlyForAbortAndFailsCompiledObjectsWithErrors()
        {
            using (TestSite site = new TestSite())
            using (SqlPlusConnector connector = new SqlPlusConnector(new SqlPlus(new ConnectionInfo(site.Connection("APP")))))
            {
                IFileInfo failing = new FileInfoWrapper(site.Write("f.sql", "create table t1 (x number);\ncreate table t1 (x number);\ncreate table t2 (x number);\n"));
                IFileInfo broken = new FileInfoWrapper(site.Write("p.sql", "create or replace procedure p as\nbegin\n  null;\n/\n"));
                connector.Connect();

                // With Abort the session stops at the duplicate create, so t2 is never made.
                Assert.False(connector.RunScript(failing, ErrorBehavior.Abort));
                Assert.Contains("ORA-00955", connector.LastScriptOutput);
                Assert.Equal(new[] { "t1" }, site.Sql("APP", Tables));

                // The session that exited is started again for the next script.
                site.Sql("APP", "drop table t1");
                // Continue runs past the same error and makes t2, yet the call still reports
                // failure.
                Assert.False(connector.RunScript(failing, ErrorBehavior.Continue));
                Assert.Equal(new[] { "t1,t2" }, site.Sql("APP", Tables));

                // p.sql has no end; so the procedure is created with compilation errors. That
                // still counts as success by default, and a third argument of true turns it into
                // failure.
                Assert.True(connector.RunScript(broken, ErrorBehavior.Abort));
                Assert.False(connector.RunScript(broken, ErrorBehavior.Abort, true));
                Assert.Contains("Warning: Procedure created with compilation errors.", connector.LastScriptOutput);
            }
        }
    }
}
