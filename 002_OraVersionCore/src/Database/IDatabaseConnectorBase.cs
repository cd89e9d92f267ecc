/*
 * Shared connection life cycle for connectors: a Connected flag, connect, disconnect and disposal.
 */
namespace OraVersion.Core.Database
{
    using System;

    internal interface IDatabaseConnectorBase : IDisposable
    {
        bool Connected { get; }

        void Connect();

        void Disconnect();
    }
}
