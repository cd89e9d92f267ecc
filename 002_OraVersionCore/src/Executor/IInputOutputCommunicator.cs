/*
 * Public abstraction over input and output: plain and formatted writes, prompts, line reads and an
 * IsInteractive flag.
 */
namespace OraVersion.Core.Executor
{
    public interface IInputOutputCommunicator
    {
        bool IsInteractive { get; }

        void Write(string message);

        /// <summary>
        /// The single-argument overload sits beside the params overload, so a call with one
        /// argument binds to it.
        /// </summary>
        void Write(string format, object arg);

        void Write(string format, params object[] args);

        void WriteLine(string message);

        void WriteLine(string format, object arg);

        void WriteLine(string format, params object[] args);

        void WritePrompt(string prompt);

        string ReadLine();
    }
}
