/*
 * Builds two schemas of sample objects through TestSite, runs the Baseline job and checks the dump
 * tree it writes under the out folder, then checks BaselineSettings directly. SiteWithSchemas
 * gives every test the same objects, and Files lists a run's output as sorted relative paths, so
 * assertions can compare whole trees. Settings come from a semicolon-separated key=value string,
 * from a project file's baselineSettings element, or from both, in which case the string is
 * applied over the XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using OraVersion.Core.Executor;
using OraVersion.Core.FileSystem.Baseline;
using Xunit;

namespace OraVersion.Tests
{
    /// <summary>baseline through OraVersionExecutor, and the settings it rests on.</summary>
    public class BaselineTests
    {
        /// <summary>Schemas A and B, each with one object of every kind; B also has a table named A$B.</summary>
        private static TestSite SiteWithSchemas()
        {
            TestSite site = new TestSite();
            // Both schemas get identical objects, so their dumps match file for file; the ov$repo
            // table created in each never shows up among the dumped files below.
            foreach (string schema in new[] { "A", "B" })
            {
                site.Sql(schema,
                    "create table dept (deptno number(2) primary key, dname varchar2(14))",
                    "create index dept_dname_ix on dept (dname)",
                    "create or replace view dept_v as select * from dept",
                    "create sequence dept_seq",
                    "create or replace procedure touch as begin null; end;",
                    "create or replace function two return number as begin return 2; end two;",
                    "create or replace package pkg as procedure run; end pkg;",
                    "create or replace package body pkg as procedure run is begin null; end; end pkg;",
                    "create or replace trigger dept_trg before insert on dept for each row begin null; end;",
                    "create table ov$repo (x number)");
            }
            // The dollar sign in this name is what the file-name cleaning turns into AXB.sql in
            // the combined-type test.
            site.Sql("B", "create table a$b (x number)");
            return site;
        }

        private static string[] Files(TestSite site)
        {
            string root = Path.Combine(site.Folder, "out");
            // A run that wrote nothing may leave no out folder, and the empty array keeps
            // comparisons working; ordinal order puts every A/ path before any B/ path, which the
            // Take(8) check relies on.
            return Directory.Exists(root)
                ? Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(root, f)).OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        [Fact]
        public void BaselineWritesOneFilePerObjectOfEverySchema()
        {
            using (TestSite site = SiteWithSchemas())
            {
                site.BaselineSettings = "basePath=" + Path.Combine(site.Folder, "out");

                Assert.Contains("Dumping Table A.DEPT... Done.", site.Run(ExecutionType.Baseline, null).Output);

                // A has eight files: the package gives both a .pks and a .pkb, the index has no
                // file of its own and ov$repo none at all; B adds AXB.sql to the same eight, hence
                // 17.
                Assert.Equal(new[] { "A/Functions/TWO.pls", "A/Packages/PKG.pkb", "A/Packages/PKG.pks", "A/Procedures/TOUCH.pls",
                    "A/Sequences/DEPT_SEQ.sql", "A/Tables/DEPT.sql", "A/Triggers/DEPT_TRG.pls", "A/Views/DEPT_V.sql" }, Files(site).Take(8));
                Assert.Equal(17, Files(site).Length);
                string outA = Path.Combine(site.Folder, "out", "A");
                // The index is written into its table's file after the table; each statement ends
                // with a semicolon, they are joined by a bare \n, and only the leading CREATE
                // TABLE and CREATE INDEX words are upper-cased.
                Assert.Equal("CREATE TABLE dept (deptno number(2) primary key, dname varchar2(14));\nCREATE INDEX dept_dname_ix on dept (dname);",
                    File.ReadAllText(Path.Combine(outA, "Tables", "DEPT.sql")));
                // The trigger text is kept as typed and ends with a newline and a slash, while the
                // package body below has neither.
                Assert.Equal("create or replace trigger dept_trg before insert on dept for each row begin null; end;\n/",
                    File.ReadAllText(Path.Combine(outA, "Triggers", "DEPT_TRG.pls")));
                Assert.Equal("create or replace package body pkg as procedure run is begin null; end; end pkg;",
                    File.ReadAllText(Path.Combine(outA, "Packages", "PKG.pkb")));
            }
        }

        [Fact]
        public void SchemaAndTypeSettingsLimitTheBaselineFromStringOrProjectFile()
        {
            using (TestSite site = SiteWithSchemas())
            {
                string outPath = Path.Combine(site.Folder, "out");
                // schemas limits the run to A and types to two kinds, so every other object of A
                // and all of B are skipped.
                site.BaselineSettings = "basePath=" + outPath + ";schemas=A;types=Procedure,Table";
                site.Run(ExecutionType.Baseline, null);
                Assert.Equal(new[] { "A/Procedures/TOUCH.pls", "A/Tables/DEPT.sql" }, Files(site));

                // The out tree is cleared between runs so Files shows only the next run's output.
                Directory.Delete(outPath, true);
                // excludeSchemas drops A from all schemas instead of naming B directly.
                site.BaselineSettings = "basePath=" + outPath + ";excludeSchemas=A;types=View";
                site.Run(ExecutionType.Baseline, null);
                Assert.Equal(new[] { "B/Views/DEPT_V.sql" }, Files(site));

                Directory.Delete(outPath, true);
                site.BaselineSettings = null;
                // With no settings string the project's baselineSettings element is used; type
                // names match regardless of case, as table shows.
                string project = site.Write("baseline.xml", "<oraVersion><project uid=\"P\"><baselineSettings><basePath>" + outPath + "</basePath>"
                    + "<schemas><schema>A</schema></schemas><types><type>Procedure</type><type>table</type></types></baselineSettings></project></oraVersion>");
                site.Run(ExecutionType.Baseline, project);
                Assert.Equal(new[] { "A/Procedures/TOUCH.pls", "A/Tables/DEPT.sql" }, Files(site));
            }
        }

        [Fact]
        public void CombinedTypeIsDumpedByItsSingleTypesAndNamesAreCleanedForFiles()
        {
            using (TestSite site = SiteWithSchemas())
            {
                site.BaselineSettings = "basePath=" + Path.Combine(site.Folder, "out") + ";schemas=B;types=Package,Table";
                site.Run(ExecutionType.Baseline, null);

                // Package expands to its spec and body files, A$B is written as AXB.sql, and B's
                // other kinds are left out.
                Assert.Equal(new[] { "B/Packages/PKG.pkb", "B/Packages/PKG.pks", "B/Tables/AXB.sql", "B/Tables/DEPT.sql" }, Files(site));
            }
        }

        [Fact]
        public void UnknownTypeNameIsAnError()
        {
            using (TestSite site = new TestSite())
            {
                // Any listed type name without a match makes the run throw, with the bad name
                // quoted in the message.
                site.BaselineSettings = "types=Table,Bogus";

                ArgumentException error = Assert.Throws<ArgumentException>(() => site.Run(ExecutionType.Baseline, null));
                Assert.Contains("'Bogus'", error.Message);
            }
        }

        [Fact]
        public void SettingsStringIsMergedAfterXmlAndMissingSettingsTakeBroadestDefaults()
        {
            // With neither XML nor string, the base path is the current directory and every schema
            // and every type are included.
            BaselineSettings defaults = new BaselineSettings(null, null);
            Assert.Equal(Environment.CurrentDirectory, defaults.BasePath);
            Assert.True(defaults.AllSchemas);
            Assert.Equal(BaselineObjectType.All, defaults.ObjectTypes);

            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<baselineSettings><basePath>xmlPath</basePath><schemas><schema>A</schema></schemas><types><type>Table</type></types></baselineSettings>");
            // The string adds to the XML: its B and A join the XML's A with A kept once, View
            // joins Table, and basePath, absent from the string, stays from the XML.
            BaselineSettings merged = new BaselineSettings(xml.DocumentElement, "schemas=B, A;types=View;excludeSchemas=C");
            Assert.Equal("xmlPath", merged.BasePath);
            Assert.False(merged.AllSchemas);
            Assert.Equal(new[] { "A", "B" }, merged.Schemas);
            Assert.Equal(new[] { "C" }, merged.ExcludeSchemas);
            Assert.Equal(BaselineObjectType.Table | BaselineObjectType.View, merged.ObjectTypes);

            // schema and base are accepted as key names; ALL-SCHEMAS empties the schema list taken
            // from the XML and sets AllSchemas, and the relative base path is resolved against the
            // current directory.
            BaselineSettings all = new BaselineSettings(xml.DocumentElement, "schema=ALL-SCHEMAS;base=out");
            Assert.True(all.AllSchemas);
            Assert.Empty(all.Schemas);
            Assert.Equal(Path.GetFullPath("out"), all.BasePath);
        }
    }
}
