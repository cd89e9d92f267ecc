using System;
using System.Configuration;
using OraVersion.Core.Executor;

namespace OraVersion.CLI
{
  /// <summary>
  /// Holds the switches read from the command line; instances come only from ParseArguments, and
  /// fields keep their defaults unless a switch sets them.
  /// </summary>
  internal class CommandLineArguments
  {
    private ExecutionArguments executionArguments = new ExecutionArguments();
    /// <summary>
    /// The banner is shown by default and only the nobanner switch turns it off.
    /// </summary>
    private bool banner = true;
    private bool silent;

    /// <summary>
    /// Gets a value indicating whether this instance is silent.
    /// </summary>
    /// <value><c>true</c> if silent; otherwise, <c>false</c>.</value>
    public bool Silent
    {
      get { return silent; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has a banner.
    /// </summary>
    /// <value><c>true</c> if banner; otherwise, <c>false</c>.</value>
    public bool Banner
    {
      get { return banner; }
    }
    private bool help;

    /// <summary>
    /// Gets a value indicating whether this instance requests help.
    /// </summary>
    /// <value><c>true</c> if help is requested; otherwise, <c>false</c>.</value>
    public bool Help
    {
      get { return help; }
    }
    private bool version;

    /// <summary>
    /// Gets a value indicating whether this instance requests version information.
    /// </summary>
    /// <value><c>true</c> if version; otherwise, <c>false</c>.</value>
    public bool Version
    {
      get { return version; }
    }
    private bool usage = false;

    /// <summary>
    /// Gets a value indicating whether this instance requests usage information.
    /// </summary>
    /// <value><c>true</c> if usage; otherwise, <c>false</c>.</value>
    public bool Usage
    {
      get { return usage; }
    }

    /// <summary>
    /// Gets the execution arguments.
    /// </summary>
    /// <value>The execution arguments.</value>
    public ExecutionArguments ExecutionArguments
    {
      get { return executionArguments; }
    }

    /// <summary>
    /// Private constructor. Use the <see cref="ParseArguments"/> static method to get an instance.
    /// </summary>
    private CommandLineArguments()
    {
    }

    /// <summary>
    /// Parses the incoming command line arguments into a command line
    /// container.
    /// </summary>
    /// <param name="args">Command line arguments.</param>
    /// <returns></returns>
    public static CommandLineArguments ParseArguments(string[] args)
    {
      // With no arguments at all, only the usage flag is set and nothing else is parsed.
      CommandLineArguments commandLine = new CommandLineArguments();
      if (args.Length > 0)
      {
        for (int i = 0; i < args.Length; i++)
        {
          string argument = args[i];
          // Matching ignores case and one leading dash, so "-Apply", "apply" and "APPLY" are the
          // same switch.
          switch (CleanArgument(argument))
          {
            case "s":
            case "silent":
              commandLine.silent = true;
              break;
            case "nb":
            case "nobanner":
              commandLine.banner = false;
              break;
            case "h":
            case "/?":
            case "help":
              commandLine.help = true;
              break;
            case "pf":
            case "projectfile":
              // Switches that take a value read the following element and then step past it, so
              // that value is never parsed as a switch itself.
              commandLine.executionArguments.ProjectFileIdentifier = GetNextArgument(i, args);
              i++;
              break;
            case "apply":
              // Operation switches overwrite one another, so the last one given wins; a count from
              // an earlier count switch stays set.
              commandLine.executionArguments.ExecutionType = ExecutionType.Apply;
              break;
            case "applycount":
              commandLine.executionArguments.ExecutionType = ExecutionType.ApplyCount;
              String applyCountString = GetNextArgument(i, args);
              i++;
              long applyCount;
              // The count must parse as a long; for example "applycount 5" sets Count to 5, while
              // "applycount x" throws.
              if (long.TryParse(applyCountString, out applyCount))
                commandLine.executionArguments.Count = applyCount;
              else
                throw new ArgumentException("ApplyCount execution type must be immediately followed by the count.");
              break;
            case "baseline":
              commandLine.executionArguments.ExecutionType = ExecutionType.Baseline;
              break;
            case "bs":
            case "baselinesettings":
              commandLine.executionArguments.BaselineSettingsString = GetNextArgument(i, args);
              i++;
              break;
            case "preview":
              commandLine.executionArguments.ExecutionType = ExecutionType.Preview;
              break;
            case "previewcount":
              commandLine.executionArguments.ExecutionType = ExecutionType.PreviewCount;
              String previewCountString = GetNextArgument(i, args);
              i++;
              long previewCount;
              if (long.TryParse(previewCountString, out previewCount))
                commandLine.executionArguments.Count = previewCount;
              else
                throw new ArgumentException("PreviewCount execution type must be immediately followed by the count.");
              break;
            case "record":
              commandLine.executionArguments.ExecutionType = ExecutionType.Record;
              break;
            case "recordcount":
              commandLine.executionArguments.ExecutionType = ExecutionType.RecordCount;
              String recordCountString = GetNextArgument(i, args);
              i++;
              long recordCount;
              if (long.TryParse(recordCountString, out recordCount))
                commandLine.executionArguments.Count = recordCount;
              else
                throw new ArgumentException("RecordCount execution type must be immediately followed by the count.");
              break;
            case "repository":
              String repositoryReference = GetNextArgument(i, args);
              i++;
              // A name found among the configured connection strings is replaced by its value;
              // anything else is used as the literal connection string.
              if (ConfigurationManager.ConnectionStrings[repositoryReference] != null)
                  commandLine.executionArguments.RepositoryConnectionString =
                        ConfigurationManager.ConnectionStrings[repositoryReference].ConnectionString;
              else
                  commandLine.executionArguments.RepositoryConnectionString = repositoryReference;
              break;
            case "sqlplus":
                  String connectionReference = GetNextArgument(i, args);
                  i++;
                  // The sqlplus connection also becomes the baseline connection, so both always
                  // point at the same database.
                  if (ConfigurationManager.ConnectionStrings[connectionReference] != null)
                  {
                      commandLine.executionArguments.SqlPlusConnectionString =
                            ConfigurationManager.ConnectionStrings[connectionReference].ConnectionString;
                      commandLine.executionArguments.BaselineConnectionString =
                          ConfigurationManager.ConnectionStrings[connectionReference].ConnectionString;
                   }
                   else
                   {
                     commandLine.executionArguments.SqlPlusConnectionString = connectionReference;
                     commandLine.executionArguments.BaselineConnectionString = connectionReference;
                   }
                   break;
            case "v":
            case "version":
              commandLine.version = true;
              break;
            default:
              // Any unrecognised switch stops parsing with an error that quotes the argument as
              // typed.
              throw new ArgumentException(string.Format("Unknown command line argument: \"{0}\"", args[i]));
          }
        }
      }
      else
        commandLine.usage = true;
      return commandLine;
    }

    /// <summary>
    /// Cleans the incoming argument to check for known arguments.
    /// </summary>
    /// <param name="argument">Argument to check.</param>
    /// <returns>The argument with no "-" prefix and in all lower case.</returns>
    private static string CleanArgument(string argument)
    {
      // Only one leading dash is removed, so "--help" becomes "-help" and is rejected as unknown.
      string returnArgument = argument.ToLower();
      if (returnArgument.StartsWith("-"))
        returnArgument = returnArgument.Substring(1);
      return returnArgument;
    }

    /// <summary>
    /// Gets the next argument in the series.
    /// </summary>
    /// <param name="currentIndex">Index of the current argument element.</param>
    /// <param name="args">All arguments.</param>
    /// <returns>The value of the next argument element.</returns>
    private static string GetNextArgument(int currentIndex, string[] args)
    {
      // Throws when a value switch is the last argument, rather than reading past the end of the
      // array.
      if (currentIndex + 1 < args.Length)
        return args[currentIndex + 1];
      else
        throw new ArgumentException("Insufficient arguments");
    }

  }
}
