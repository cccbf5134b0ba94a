/*
 * Routes quotation requests to IWorker implementations found by reflection. On first access to
 * Instance, the constructor scans the assembly that declares IWorker. It creates each
 * non-interface type that implements IWorker with its parameterless constructor and registers it
 * under its WorkerType. Execute then looks up the handler for a request type and awaits its
 * DoWork.
 */
using Google.Protobuf;
using Quotation;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    class WorkerFactory
    {
        private static volatile WorkerFactory _instance;
        public static WorkerFactory Instance
        {
            get
            {
                // The unlocked check skips locking once the factory exists. The check inside the
                // lock stops two threads on first access from each building a factory.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new WorkerFactory();
                        }
                    }
                }

                return _instance;
            }
        }

        readonly Dictionary<RequestType, IWorker> _workerDictionay = new Dictionary<RequestType, IWorker>();

        private WorkerFactory()
        {
            foreach (var type in Assembly.GetAssembly(typeof(IWorker)).GetTypes())
            {
                if (type.IsInterface)
                {
                    continue;
                }

                foreach (var i in type.GetInterfaces())
                {
                    if (i == typeof(IWorker))
                    {
                        var worker = Activator.CreateInstance(type) as IWorker;
                        // Two workers with the same WorkerType make Add throw, and the first
                        // Instance access fails.
                        _workerDictionay.Add(worker.WorkerType, worker);
                    }
                }
            }
        }

        public async Task<QuotationResponse> Execute(RequestType requestType, ByteString byteString)
        {
            if (byteString == null)
            {
                throw new ArgumentNullException("byteString is null");
            }

            IWorker worker = GetWorker(requestType);
            // An unregistered request type returns null.
            if (worker == null)
            {
                return null;
            }

            var resp = await worker.DoWork(byteString);
            return resp;
        }

        private IWorker GetWorker(RequestType requestType)
        {
            IWorker result = null;

            _workerDictionay.TryGetValue(requestType, out result);

            return result;
        }

        static private object _lock = new object();
    }
}
