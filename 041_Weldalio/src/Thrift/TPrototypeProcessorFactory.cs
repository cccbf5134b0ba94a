/*
 * Builds a new handler of type H and a new processor of type P that wraps it each time
 * GetProcessor is called, so no handler state is shared between calls.
 */
using System;
using Thrift.Server;
using Thrift.Transport;

namespace Thrift
{
    // a factory that create a new TProcessor (and its dependencies) for every new connection
    public class TPrototypeProcessorFactory<P,H> : TProcessorFactory where P : TProcessor
    {
        private readonly object[] handlerArgs;

        public TPrototypeProcessorFactory()
        {
            handlerArgs = new object[0];
        }

        public TPrototypeProcessorFactory(params object[] handlerArgs)
        {
            this.handlerArgs = handlerArgs;
        }

        public TProcessor GetProcessor(TTransport trans, TServer server = null)
        {
            // handlerArgs choose H's constructor by reflection; the parameterless factory passes
            // an empty array, so H then needs a parameterless constructor.
            H handler = (H)Activator.CreateInstance(typeof(H), handlerArgs);
            TControllingHandler ctl = handler as TControllingHandler;
            if( ctl != null)
            {
                ctl.server = server;
            }
            // P needs a public constructor that takes the handler as its only argument.
            return Activator.CreateInstance(typeof(P), new object[] { handler }) as TProcessor;
        }
    }
}
