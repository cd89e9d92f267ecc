/*
 * Connects the executor's input and output interface to the console: each write and read call goes
 * straight to System.Console, and IsInteractive only holds the flag given to the constructor.
 */
using System;
using OraVersion.Core.Executor;

namespace OraVersion.CLI
{
  internal class ConsoleInputOutputCommunicator: IInputOutputCommunicator
  {
    public bool IsInteractive { get; private set; }

    public ConsoleInputOutputCommunicator(bool isInteractive)
    {
      IsInteractive = isInteractive;
    }

    public void Write(string message)
    {
      Console.Write(message);
    }

    public void Write(string format, object arg)
    {
      Console.Write(format, arg);
    }

    public void Write(string format, params object[] args)
    {
      Console.Write(format, args);
    }

    public void WriteLine(string message)
    {
      Console.WriteLine(message);
    }

    public void WriteLine(string format, object arg)
    {
      Console.WriteLine(format, arg);
    }

    public void WriteLine(string format, params object[] args)
    {
      Console.WriteLine(format, args);
    }

    /// <summary>
    /// A prompt ends with a colon and a space but no newline, so the next ReadLine reads on the
    /// same line.
    /// </summary>
    public void WritePrompt(string prompt)
    {
      Console.Write("{0}: ", prompt);
    }

    public string ReadLine()
    {
      return Console.ReadLine();
    }
  }
}
