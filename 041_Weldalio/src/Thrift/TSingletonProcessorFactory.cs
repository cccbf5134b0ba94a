/*
 * Returns the one processor given at construction for every transport and server, so all
 * connections share that instance and any state it holds.
 */
using Thrift.Server;
using Thrift.Transport;

namespace Thrift
{
    // a factory of a single processor
    public class TSingletonProcessorFactory : TProcessorFactory
    {
        private readonly TProcessor processor_;

        public TSingletonProcessorFactory(TProcessor processor)
        {
            processor_ = processor;
        }

        public TProcessor GetProcessor(TTransport trans, TServer server = null)
        {
            return processor_;
        }
    }
}
