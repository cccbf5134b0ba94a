/*
 * Base for outgoing requests: it holds parameters, a status record for send times and the
 * response, and a semaphore that signals a response. Subclasses supply the binary encoding.
 */
using System.Collections.Generic;
using System.Threading;

namespace Weldalio.Core.Protocols
{
    public abstract class DataRequest : IRequest
    {
        private readonly IDictionary<string, string> _parameters = new Dictionary<string, string>();
        private readonly RequestStatus _requestStatus = new();
        /// <summary>
        /// Starts unsignaled with a maximum count of 1. A waiter blocks until one Release; a second
        /// Release with no Wait in between throws SemaphoreFullException.
        /// </summary>
        private readonly SemaphoreSlim _responsedEvent = new(0, 1);

        public virtual int InstanceID { get; set; } = 0;

        public IDictionary<string, string> Parameters => _parameters;

        public RequestStatus Status => _requestStatus;

        public SemaphoreSlim ResponsedEvent => _responsedEvent;

        public virtual string RequestString { get; set; }

        public string JsonString { get; set; }

        public abstract BinaryPack ToBinaryPack();
    }
}
