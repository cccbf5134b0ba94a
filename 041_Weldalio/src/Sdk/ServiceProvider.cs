/*
 * Front end that starts requests and subscriptions and tracks the live ones so Close can cancel
 * them all. Requests leave tracking when they reply, fail or are cancelled; subscriptions leave it
 * when they are cancelled. The static Quick methods start work without tracking it.
 */
using System.Threading;
using System.Collections.Generic;

namespace Weldalio.Sdk {
    public class ServiceProvider {
        readonly DataService Service;

        private object _lock = new object { };

        readonly List<Requestor> Requestors = new List<Requestor> { };

        readonly List<Subscriptor> Subscriptors = new List<Subscriptor> { };

        public SelfStock selfstock
        {
            get
            {
                return Service.selfstock;
            }
        }

        internal ServiceProvider(DataService service) {
            this.Service = service;
        }

        public string GetStatusInfo() {
            var requestInfo = string.Format("当前请求数 : {0}\n", Requestors.Count);
            var subscribeInfo = string.Format("当前订阅数 : {0}\n", Subscriptors.Count);
            return string.Format("{0}{1}", requestInfo, subscribeInfo);
        }


        /// <summary>
        /// SendAsync has already begun inside QuickRequest before the handlers below are attached;
        /// a reply that arrives first is still seen, because Requestor replays stored results to
        /// late registrations. Every failure is logged through logger.error.
        /// </summary>
        public Requestor SendRequest(RequestArgs args) {
            var requestor = QuickRequest(args,-1);

            lock (_lock) {
                this.Requestors.Add(requestor);
            }

            requestor.SetAlwaysHandler(RemoveRequestor);
            requestor.SetCancelledHandler(RemoveRequestor);

            requestor.Fail((_,data)=>{
                logger.error(data.message);
            });
            return requestor;
        }

        /// <summary>
        /// The Requestor is built first so its OnDone and OnFail can be passed as callbacks, and
        /// request is assigned before sending so Cancel can reach the transport.
        /// </summary>
        public static Requestor QuickRequest(RequestArgs args,int timeout) {
            var cts = new CancellationTokenSource();

            var requestor = new Requestor(args, cts);
            var request = args.MakeRequest(requestor.OnDone, requestor.OnFail);
            requestor.request = request;
            request.SendAsync(cts.Token);

            return requestor;
        }


        public static Subscriptor QuickSubscribe(SubscriptionArgs args) {
            var wrapper = args.MakeSubscription();
            var handle = args.MakeSubscriptor(wrapper);
            wrapper.SendAsync(handle.OnPush);
            return handle;
        }

        void RemoveRequestor(Requestor requestor) {
            lock (_lock) {
                this.Requestors.Remove(requestor);
            }
        }


        public Subscriptor SendSubscription(SubscriptionArgs args) {
            var subscriptor = QuickSubscribe(args);

            lock (_lock) {
                Subscriptors.Add(subscriptor);
            }

            subscriptor.SetCancelledHandler(OnSubscribeCancelled);

            return subscriptor;
        }

        void OnSubscribeCancelled(Subscriptor handle) {
            lock (_lock) {
                Subscriptors.Remove(handle);
            }
        }

        /// <summary>
        /// Iterates snapshots because each Cancel runs cancelled handlers that call RemoveRequestor
        /// or OnSubscribeCancelled, which modify these lists; those calls re-enter _lock on the
        /// same thread, which C# locking allows.
        /// </summary>
        public void Close() {
            lock (_lock) {
                foreach (Requestor requestor in this.Requestors.ToArray()) {
                    requestor.Cancel();
                }
                 
                foreach (var subscription in this.Subscriptors.ToArray()) {
                    subscription.Cancel();
                }
            }
        }
    }
}
