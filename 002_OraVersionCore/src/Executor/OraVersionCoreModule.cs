/*
 * Ninject bindings for the core. The arguments and I/O communicator passed in are served as the
 * same instances to every request, while each request for IExecutionTypeFactory builds a new
 * ExecutionTypeFactory.
 */
using System;
using Ninject.Modules;

namespace OraVersion.Core.Executor
{
    internal class OraVersionCoreModule : NinjectModule
    {
        private IInputOutputCommunicator io;
        private ExecutionArguments args;

        /// <summary>
        /// Nulls are rejected here, before Load binds these objects as constants.
        /// </summary>
        public OraVersionCoreModule(ExecutionArguments arguments, IInputOutputCommunicator ioCommunicator)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            if (ioCommunicator == null)
            {
                throw new ArgumentNullException("ioCommunicator");
            }

            args = arguments;
            io = ioCommunicator;
        }

        public override void Load()
        {
            Bind<IInputOutputCommunicator>().ToConstant(io).InSingletonScope();
            Bind<IExecutionArguments>().ToConstant(args).InSingletonScope();
            Bind<IExecutionTypeFactory>().To<ExecutionTypeFactory>();
        }
    }
}
