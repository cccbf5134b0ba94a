/*
 * Bridges a native library and its managed host. It registers managed callbacks with the library,
 * forwards base64-encoded requests from the browser side into the library, and relays the
 * library's requests, subscriptions and notifications back to host-supplied delegates. Blazer is a
 * lazily created singleton; Initialize stores the host delegates on that instance and hands four
 * static callbacks to BlazerApi once. Each outgoing request pairs a native reply callback with a
 * WaitEvent that the reply completes. Subscriptions created by the host are numbered, kept in a
 * dictionary by id, and forward their pushes back to the library until they are cancelled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ZenveFen.NET.SDK;
using Google.Protobuf;
using Weldalio.Core.Common;
using System.Text.Json;
using System.Threading;
using Weldalio.Core.Protocols;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// Base for host-created subscriptions. Push fans raw bytes out to every handler on OnPush,
    /// which is how subscriptionCallback routes data back to the library.
    /// </summary>
    internal abstract class QuotationSubscription : IQuotationSubscription, IDisposable
    {
        public event IQuotationSubscription.PushEvent OnPush;

        public void Push(byte[] data)
        {
            // With no handler attached, the data is dropped without error.
            OnPush?.Invoke(data);
        }

        #region IDisposable Support

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Detaches every handler from OnPush so a disposed subscription no longer forwards pushes.
        /// The invocation list is a copy, so removing handlers inside the loop is fine.
        /// </summary>
        protected virtual void Dispose(bool isDispose)
        {
            if (this.OnPush != null)
            {
                var list = this.OnPush.GetInvocationList();
                foreach (var item in list)
                {
                    if (item is IQuotationSubscription.PushEvent val)
                    {
                        this.OnPush -= val;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One-shot handoff of a result or an error from a callback thread to an awaiting caller. The
    /// semaphore starts at zero, so Get waits until Set or SetException releases it.
    /// </summary>
    internal class WaitEvent<T> : IDisposable
    {

        public void Set(T t)
        {
            // The result and the flag are stored before Release, so the waiter sees both once it
            // wakes.
            _waitObject = t;
            _isSucceed = true;
            _semaphoreSlim.Release();
        }

        public void SetException(int code, string msg)
        {
            _isSucceed = false;
            // ExternalException carries the code as HResult, whose setter net48 keeps protected.
            _exception = new ExternalException(msg, code);
            _semaphoreSlim.Release();
        }

        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(0);

        T _waitObject = default;
        bool? _isSucceed = null;
        Exception _exception = null;

        /// <summary>
        /// A timeout of zero or less waits without limit. If a timed wait runs out, nothing has set
        /// _isSucceed, so it is still null and a TimeoutException follows; with timeout 500 the
        /// message reads "Timeout[500]".
        /// </summary>
        public async Task<T> Get(int timeout = 0)
        {
            if (timeout > 0)
            {
                await _semaphoreSlim.WaitAsync(timeout);
            }
            else
            {
                await _semaphoreSlim.WaitAsync();
            }

            if (_isSucceed == null)
            {
                throw new TimeoutException($"Timeout[{timeout}]");
            }

            if (_isSucceed == true)
            {
                return _waitObject;
            }

            // Rethrows the ExternalException built by SetException, which carries the native
            // result code.
            throw _exception;
        }

        #region IDisposable Support

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool isDispose)
        {
            _semaphoreSlim.Dispose();
        }
    }

    internal static class ConsoleBase
    {
        public static void WriteLine(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            var dt = DateTime.Now;
            // Fields are not zero-padded, so 09:05:03 prints as "9:5:3".
            Console.WriteLine($"{dt.Hour}:{dt.Minute}:{dt.Second}" + " [WeldalioNext_Infomation] " + message);
        }
    }

    internal class Blazer
    {

        /// <summary>
        /// Host-supplied delegates. The subscription factory receives the raw subscription request
        /// bytes, and LibraryRequestToHost must call its callback with the reply bytes.
        /// </summary>
        public delegate QuotationSubscription QuotationSubscriptionFunc(byte[] buf);

        public delegate void QuotationCancelSubscriptionFunc(QuotationSubscription obj);

        public delegate void LibraryRequestToHostCallback(byte[] buf);

        public delegate void LibraryRequestToHost(byte[] buf, LibraryRequestToHostCallback callback);

        /// <summary>
        /// The browser-side callback types carry their payloads as base64 strings.
        /// </summary>
        public delegate void NotifyToCEFFunc(string buf);

        public delegate void ForwardSuccessCallback(string buf);

        public delegate void ForwardErrorCallback(int code, string msg);

        private static bool _isInitialized = false;

        private static volatile Blazer _instance;

        /// <summary>
        /// Ids come from incrementing this counter, so the first subscription gets id 101.
        /// </summary>
        private long _subscriptionId = 100;

        public static Blazer Instance
        {
            get
            {
                // Double-checked locking on _lock. The volatile field keeps other threads from
                // seeing a partly built instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new Blazer();
                        }
                    }
                }

                return _instance;
            }
        }

        private LibraryRequestToHost RequestToHostFunc { set; get; } = null;

        private QuotationSubscriptionFunc SubscriptionFunc { set; get; } = null;

        private QuotationCancelSubscriptionFunc CancelSubscription1Func { set; get; } = null;

        private NotifyToCEFFunc NotifyToCEFFunction { set; get; } = null;

        /// <summary>
        /// Live subscriptions by id. subscriptionCallback adds entries and
        /// cancelSubscriptionCallback removes them.
        /// </summary>
        private Dictionary<UInt64, QuotationSubscription> SubscriptionList { get; } = new Dictionary<ulong, QuotationSubscription>();

        private object _instanceLock = new object();
        /// <summary>
        /// Holds pending reply callbacks so each delegate stays reachable while native code may
        /// still call it. Access is guarded by _instanceLock.
        /// </summary>
        private List<BlazerApi.RequestCallback> AsyncRequestCallbacks { get; } = new List<BlazerApi.RequestCallback>();

        public void Initialize(BlazerInitArgs blazerInitArgs)
        {
            // Writes to _instance rather than to this, so Initialize has to be called on the
            // object returned by Instance.
            void Init(BlazerInitArgs t) {
                _instance.RequestToHostFunc = t.LibraryRequestToHost;
                _instance.SubscriptionFunc = t.QuotationSubscriptionFunc;
                _instance.CancelSubscription1Func = t.QuotationCancelSubscriptionFunc;
                _instance.NotifyToCEFFunction = t.NotifyToCEFFunc;

                BlazerApi.initialize(t.IsDebug, _quotationRequestToHost, _quotationSubscription, _quotationCancelSubscription, _notifyToCEFFunc);

            }

            // Only the first call takes effect; later calls are ignored even if they pass other
            // arguments.
            if (!_isInitialized)
            {
                lock (_lock)
                {
                    if (!_isInitialized)
                    {
                        Init(blazerInitArgs);
                        _isInitialized = true;
                    }
                }
            }

        }

        public void ForwardCEFRequest(string req, ForwardSuccessCallback onSuccess, ForwardErrorCallback onError)
        {
            // The request arrives as base64 and goes to the library as raw bytes. Invalid base64
            // throws FormatException here, before any callback is registered.
            var data = Convert.FromBase64String(req);

            WaitEvent<bool> waitEvent = new WaitEvent<bool>();

            BlazerApi.RequestCallback requestCallBack = (result, message, messagelen, buf, len) =>
            {
                // A positive result is an error: the message bytes are copied out of native memory
                // and passed, base64-encoded, to both the waiter and onError. Zero or negative
                // means success, and the data buffer goes to onSuccess.
                if (result > 0)
                {
                    byte[] temp = new byte[messagelen];
                    Marshal.Copy(message, temp, 0, (int)messagelen);
                    waitEvent.SetException(result, Convert.ToBase64String(temp));
                    onError?.Invoke(result, Convert.ToBase64String(temp));
                }
                else
                {
                    var outData = new byte[len];
                    Marshal.Copy(buf, outData, 0, (int)len);
                    onSuccess(Convert.ToBase64String(outData));
                }

                // Wakes the continuation below, whose only job is to unregister the callback.
                waitEvent.Set(true);
            };

            // The callback is kept in AsyncRequestCallbacks until the reply has run it, so the
            // delegate is not collected while native code still holds its pointer.
            lock (_instanceLock)
            {
                this.AsyncRequestCallbacks.Add(requestCallBack);
            }

            BlazerApi.cef_request(data, (UInt32)data.Length, requestCallBack);

            // Not awaited, so this method returns at once. The continuation removes the callback
            // after the reply arrives.
            waitEvent.Get(0).ContinueWith((t) =>
            {
                lock (_instanceLock)
                {
                    this.AsyncRequestCallbacks.Remove(requestCallBack);
                }
            });
        }

        public async Task<string> ForwardCEFRequestAsync(string req, int timeout = 0)
        {
            var reqBytes = Convert.FromBase64String(req);
            WaitEvent<string> waitEvent = new WaitEvent<string>();

            // Same split as the fire-and-forget version: a positive result completes the waiter
            // with an error, and any other result completes it with the base64-encoded reply.
            BlazerApi.RequestCallback requestCallBackAsync = (result, message, messagelen, buf, len) =>
            {
                if (result > 0)
                {
                    byte[] temp = new byte[messagelen];
                    Marshal.Copy(message, temp, 0, (int)messagelen);
                    waitEvent.SetException(result, Convert.ToBase64String(temp));
                }
                else
                {

                    var outData = new byte[len];
                    Marshal.Copy(buf, outData, 0, (int)len);
                    waitEvent.Set(Convert.ToBase64String(outData));
                }
            };


            lock (_instanceLock)
            {
                this.AsyncRequestCallbacks.Add(requestCallBackAsync);
            }

            try
            {
                BlazerApi.cef_request(reqBytes, (UInt32)reqBytes.Length, requestCallBackAsync);

                // Throws TimeoutException if no reply comes within timeout milliseconds, or the
                // ExternalException for a native error.
                return await waitEvent.Get(timeout);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success, error and timeout, so the callback is unregistered in every
                // case.
                lock (_instanceLock)
                {
                    this.AsyncRequestCallbacks.Remove(requestCallBackAsync);
                }
            }
        }


        /// <summary>
        /// 通知CEF
        /// </summary>
        private static void NotifyToCEF(IntPtr buf, UInt32 len)
        {
            if (_instance == null)
            {
                throw new Exception("No initialize.");
            }

            if (_instance.NotifyToCEFFunction == null)
            {
                throw new Exception("Callback function no registerd. Please call Initialize() function");
            }

            // Called from native code: copies len bytes out of the native buffer and passes them,
            // base64-encoded, to the host's notification delegate.
            byte[] outData = new byte[len];
            Marshal.Copy(buf, outData, 0, (int)len);
            _instance.NotifyToCEFFunction(Convert.ToBase64String(outData));
        }


        /// <summary>
        /// 请求CEF
        /// </summary>
        private static void requestToHostCallback(UInt32 num, IntPtr buf, UInt32 len)
        {
            if (_instance == null)
            {
                throw new Exception("No initialize.");
            }

            if (_instance.RequestToHostFunc == null)
            {
                throw new Exception("Callback function no registerd. Please call Initialize() function");
            }

            byte[] outData = new byte[len];
            Marshal.Copy(buf, outData, 0, (int)len);
            // The host may answer later. Its reply goes back to the library as type 0, tagged with
            // the same num the library sent.
            _instance.RequestToHostFunc(outData, res =>
            {
                BlazerApi.push_quotation(0, num, res, (UInt32)res.Length);
            });
        }


        /// <summary>
        /// 行情订阅
        /// </summary>
        private static UInt64 subscriptionCallback(IntPtr buf, UInt32 len)
        {
            if (_instance == null)
            {
                throw new Exception("No initialize.");
            }

            if (_instance.SubscriptionFunc == null)
            {
                throw new Exception("Callback function no registerd. Please call Initialize() function");
            }

            // Interlocked gives concurrent subscriptions distinct ids. The long counter is cut to
            // 32 bits to match the id type the cancel callback receives.
            var id = (UInt32)Interlocked.Add(ref _instance._subscriptionId, 1);
            QuotationSubscription subscription = null;

            byte[] outData = new byte[len];
            Marshal.Copy(buf, outData, 0, (int)len);
            subscription = _instance.SubscriptionFunc(outData);

            if (subscription == null)
            {
                Logger.Error("ZenveFen.NET.SDK.subscriptionCallback 订阅返回null", true);
                // Returns zero when the host declines the subscription. Issued ids start above
                // 100, so zero never names a live subscription.
                return 0;
            }

            // Each push from the host goes back to the library as type 1, tagged with this
            // subscription's id.
            subscription.OnPush += (data) =>
            {
                BlazerApi.push_quotation(1, id, data, (UInt32)data.Length);
            };
            // Dictionary.Add throws if the id is already present.
            _instance.SubscriptionList.Add(id, subscription);
            return id;
        }

        /// <summary>
        /// 取消行情订阅
        /// </summary>
        private static void cancelSubscriptionCallback(UInt32 id)
        {
            if (_instance == null)
            {
                throw new Exception("No initialize.");
            }

            if (_instance.CancelSubscription1Func == null)
            {
                throw new Exception("Callback function no registerd. Please call Initialize() function");
            }

            // Unknown ids are ignored, so a repeated cancel does nothing. The entry is removed
            // before the host's cancel delegate runs, and the subscription is disposed afterwards,
            // which detaches its push handler.
            if (_instance.SubscriptionList.ContainsKey(id))
            {
                var subscription = _instance.SubscriptionList[id];
                _instance.SubscriptionList.Remove(id);
                _instance.CancelSubscription1Func(subscription);
                subscription.Dispose();
            }
        }

        public Blazer()
        {

        }

        static object _lock = new object();

        /// <summary>
        /// Static fields keep these delegates reachable for as long as the library may call them
        /// after Initialize hands them over.
        /// </summary>
        private static BlazerApi.QuotationRequestToHost _quotationRequestToHost = requestToHostCallback;

        private static BlazerApi.QuotationSubscription _quotationSubscription = subscriptionCallback;

        private static BlazerApi.QuotationCancelSubscription _quotationCancelSubscription = cancelSubscriptionCallback;

        private static BlazerApi.NotificationCallback _notifyToCEFFunc = NotifyToCEF;


    }
}
