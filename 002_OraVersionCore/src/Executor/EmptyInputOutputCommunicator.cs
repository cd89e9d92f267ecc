/*
 * Every write method has an empty body and ReadLine always answers null, so code that needs a
 * communicator can run without a console.
 */
namespace OraVersion.Core.Executor
{
    /// <summary>
    /// Communicator for runs without a console: output is dropped and nothing can be asked.
    /// </summary>
    internal class EmptyInputOutputCommunicator : IInputOutputCommunicator
    {
        public bool IsInteractive
        {
            // The engine reads this before prompting for repository creation, so it never waits on
            // ReadLine here.
            get { return false; }
        }

        public void Write(string message)
        {
        }

        public void Write(string format, object arg)
        {
        }

        public void Write(string format, params object[] args)
        {
        }

        public void WriteLine(string message)
        {
        }

        public void WriteLine(string format, object arg)
        {
        }

        public void WriteLine(string format, params object[] args)
        {
        }

        public void WritePrompt(string prompt)
        {
        }

        public string ReadLine()
        {
            // The engine treats a null answer as a refusal.
            return null;
        }
    }
}
