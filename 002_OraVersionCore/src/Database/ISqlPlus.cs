/*
 * Drives a SQL*Plus process line by line: connect, write input, read output, and report whether
 * the process has exited.
 */
namespace OraVersion.Core.Database
{
    using System;

    internal interface ISqlPlus : IDisposable
    {
        bool Connected { get; }

        bool ProcessHasExited { get; }

        void Connect();

        void Disconnect();

        void WriteLine(string message);

        string ReadLine();
    }
}
