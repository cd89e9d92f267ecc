/*
 * Starts the built OraVersion.dll with dotnet as a child process in a chosen working directory and
 * checks what it prints and its exit code. Every test goes through RunProgram, which stores the
 * exit code in a static field that each call overwrites, so a test must read it right after the
 * run it means.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace OraVersion.Tests
{
    /// <summary>The program run as a user runs it, from its start.</summary>
    public class CommandLineTests
    {
        /// <summary>The exit code of the last RunProgram.</summary>
        private static int exitCode;

        private static string RunProgram(string workingDirectory, params string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                WorkingDirectory = workingDirectory,
            };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "OraVersion.dll"));
            foreach (string arg in args)
            {
                startInfo.ArgumentList.Add(arg);
            }
            using (Process process = Process.Start(startInfo))
            {
                // Input is closed at once, so any prompt in the program reads end of input rather
                // than waiting for a typed answer.
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit; waiting first could stall once the
                // output pipe's buffer fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }

        [Fact]
        public void NoArgumentsPrintsUsageOnly()
        {
            string output = RunProgram(AppContext.BaseDirectory);

            Assert.Contains("Usage:", output);
            // With no arguments only the usage is printed, without the option table or the banner.
            Assert.DoesNotContain("Option      Alias", output);
            Assert.DoesNotContain("OraVersion Command Line Tool", output);
        }

        [Fact]
        public void HelpAliasesPrintUsageAndOptionTable()
        {
            foreach (string alias in new[] { "-help", "-h", "/?" })
            {
                // The trailing -version is given to check that a help alias prints usage and
                // options without the version text.
                string output = RunProgram(AppContext.BaseDirectory, alias, "-version");

                Assert.Contains("Usage:", output);
                Assert.Contains("baselineSettings bs String of baseline settings.", output);
                Assert.DoesNotContain("Client Version", output);
            }
        }

        [Fact]
        public void VersionPrintsBannerEvenWithNoBanner()
        {
            // -nb is given, yet -v still prints the banner and the repository version.
            string output = RunProgram(AppContext.BaseDirectory, "-nb", "-v");

            Assert.Contains("OraVersion Command Line Tool", output);
            Assert.Contains("Client Repository Version: 0.1.0", output);
        }

        [Fact]
        public void ArgumentErrorsPrintErrorAndMessage()
        {
            // Each error is printed below a line reading ERROR:; -applyCount with nothing after it
            // is too few arguments, and -recordCount needs a number right after it.
            Assert.Contains("ERROR:\nUnknown command line argument: \"--help\"", RunProgram(AppContext.BaseDirectory, "--help"));
            Assert.Contains("ERROR:\nInsufficient arguments", RunProgram(AppContext.BaseDirectory, "-preview", "-applyCount"));
            Assert.Contains("ERROR:\nRecordCount execution type must be immediately followed by the count.", RunProgram(AppContext.BaseDirectory, "-recordCount", "x"));
            // This is the exit code of the last run only, the -recordCount one.
            Assert.Equal(1, exitCode);
        }

        [Fact]
        public void NamedConnectionIsTakenFromAppConfigAndUnknownNameIsUsedAsGiven()
        {
            using (TestSite site = new TestSite())
            {
                string project = site.Project("<script name=\"a.sql\" />");
                site.Write("a.sql", "select 1 from dual;");

                // local is a connection name taken from the app config; the preview creates its
                // database file under oradata in the working directory.
                string output = RunProgram(site.Folder, "-silent", "-preview", "-pf", project, "-repository", "local");

                Assert.Contains("\"a.sql\" needs to be applied.", output);
                Assert.True(File.Exists(Path.Combine(site.Folder, "oradata", "OV.db")));
                // A name missing from the config is passed on as given and the run fails; -s is
                // the short form of -silent.
                Assert.Contains("ERROR:", RunProgram(site.Folder, "-s", "-preview", "-pf", project, "-repository", "nameless"));
            }
        }
    }
}
