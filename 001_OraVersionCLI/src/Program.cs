/*
 * Entry point of the command line tool: it parses the arguments, then runs one branch chosen in a
 * fixed order of priority: help, then usage, then version, then execution. Execution builds an
 * OraVersionExecutor from the parsed execution arguments and a console communicator that is
 * interactive unless silent was requested. Any exception from parsing or execution is caught in
 * Main and printed as its message and stack trace after two blank lines.
 */
using System;
using System.Reflection;
using OraVersion.Core.Executor;

namespace OraVersion.CLI
{
  class Program
  {
    static void Main(string[] args)
    {
      try
      {
        CommandLineArguments commandLineArguments = CommandLineArguments.ParseArguments(args);
        // Help takes priority over every other flag, so "-h -apply" prints help and runs nothing;
        // usage is true only when no arguments were given at all.
        if (commandLineArguments.Help)
        {
          PrintHelp();
        }
        else if (commandLineArguments.Usage)
        {
          PrintUsage();
        }
        else if (commandLineArguments.Version)
        {
          // Version prints the banner and runs nothing else, even if -noBanner was also given.
          PrintBanner();
        }
        else
        {
          if (commandLineArguments.Banner)
            PrintBanner();
          // The silent flag is inverted here: -silent makes the communicator non-interactive.
          OraVersionExecutor executor = new OraVersionExecutor(commandLineArguments.ExecutionArguments, new ConsoleInputOutputCommunicator(!commandLineArguments.Silent));
          executor.Execute();
          // This trailing blank line is paired with the banner, so a run with -noBanner adds
          // neither.
          if (commandLineArguments.Banner)
            Console.WriteLine();
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine("ERROR:");
        Console.WriteLine(ex.Message);
        Console.WriteLine(ex.StackTrace);
        // A failed run ends with a non-zero exit code, so a batch that calls this program sees it.
        Environment.ExitCode = 1;
      }
    }

    private static void PrintUsage()
    {
      Console.Write(@"
Usage:
  OraVersion.exe [-help] [-silent] [-noBanner] [-version]
    [-<operation>] [-projectFile <project file>]
    [-repository <connection info>] [-sqlplus <connection info>]
");
    }

    private static void PrintHelp()
    {
      // Help is the usage text followed by the option table.
      PrintUsage();
      Console.Write(@"

    Option      Alias   Description
    ----------- ------- -------------------------------------------------------
    help        h       Prints this help information.
    silent      s       Run in non-interactive batch mode.
    noBanner    nb      Don't display the banner message.
    version     v       Display the version information.
    operation           The operation to execute. Can be any one of the
                        following values:
                            apply
                            applyCount
                            baseline
                            preview
                            previewCount
                            record
                            recordCount
    projectFile pf      Project file to open and use for versioning.
                        <project file> is a relative or fully qualified path to
                        the XML project file.
    repository          Repository connection information. See ""Connection Info""
                        for formatting details.
    sqlplus             Sql*Plus connection information. See ""Connection Info""
                        for formatting details.
    baselineSettings bs String of baseline settings.

    Connection Info
    ---------------
    This is the connection information used to connect to the repository,
    script application, or baseline database. This can be a full Oracle client
    connection string or a connection string from the .Net configuration file.
");
    }

    private static void PrintBanner()
    {
      Console.WriteLine();
      Console.WriteLine("OraVersion Command Line Tool");
      // The client version is read from the assembly that holds OraVersionExecutor, not from this
      // executable.
      Console.WriteLine("  Client Version: {0}", Assembly.GetAssembly(typeof(OraVersionExecutor)).GetName().Version);
      Console.WriteLine("  Client Repository Version: {0}", OraVersionExecutor.CLIENT_REPOSITORY_VERSION);
      Console.WriteLine();
    }

  }
}
