/*
 * Wraps one native GMS session. Connect builds a session from server JSON and starts an
 * asynchronous connect. Native callbacks then report session events, responses and pushes, and
 * SendRequest or SendPushMessage issue calls once the session is Ready. Native code calls back
 * through function pointers made in the constructor, so those delegate fields must live as long as
 * the session. _gmsSessionState is the shared gate: ProcessSessionEvent sets it to Ready or
 * Created, and both send methods refuse to run unless it is Ready. After a successful connect, a
 * 10-second timer sends empty packages on the session handle until disposal.
 */
using System;
using System.Runtime.InteropServices;
using CSharpGMS.Business.Defines;
using System.Threading.Tasks;
using System.Threading;
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Session.Enum;
using CSharpGMS.Business.Events;
using CSharpGMS.Business.Resposne;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Timers;
using static CSharpGMS.GmsHandlers;

namespace CSharpGMS.Business.Session
{
    public partial class SessionClient : IDisposable
    {
        /// <summary>
        /// Guards Dispose(bool) so the session and timer are released once, even if both Dispose
        /// and the finalizer run.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Shared by all instances and changed only through Interlocked in CreateInstanceID.
        /// </summary>
        private static Int32 _instanceId = 0;
   

        /// <summary>
        /// Passed unchanged as the timeout argument of DoRequestAsync and PushGmsMessage.
        /// </summary>
        public uint RequestTimeout { get; set; } = 3;
        public string TagFlag { get; set; } = "V4";

        private ServerInfoModel ServerInfo { get; set; } = new ServerInfoModel();
        /// <summary>
        /// The interval is 10000 ms. Connect wires and starts this timer only after
        /// ConnectSessionAsync accepts the connect.
        /// </summary>
        private readonly System.Timers.Timer _timerHeatBeat = new System.Timers.Timer(10000);
        /// <summary>
        /// Starts as NotExist and becomes Ready or Created only through ProcessSessionEvent. Both
        /// send methods check it before touching the native handle.
        /// </summary>
        private GMSSessionState _gmsSessionState = GMSSessionState.NotExist;

        /// <summary>
        /// The delegates are kept in fields because the native side holds only their function
        /// pointers. If a delegate were collected, a later callback would jump into freed code.
        /// </summary>
        private readonly SessionEventDelegate _sessionDelegate;
        private readonly IntPtr _sessionDelegatePtr;

        private readonly ServerPushDelegate _sesstionPushDelegate;
        private readonly IntPtr _sesstionPushDelegatePtr;

        private readonly IntPtr _responseDelegatePtr;
        private readonly IntPtr _pushMsgDelagatePtr;


        private ResponseDelegate ResponseDelegate { get; set; }
        private PushMsgDelegate PushMsgDelagate { get; set; }

        private AuthInfoModel CurrentAuth { get; set; }

        public event NotifyDataPush PushHandler;
        public event ConnectEventNofity Conneced;

        public event PackReceivedEventHandler DataPackReceived;

        /// <summary>
        /// Handle returned by CreateSession and passed to every later native call, the heartbeat
        /// included.
        /// </summary>
        private IntPtr _sessionhandler = IntPtr.Zero;


        public SessionClient()
        {
            _sessionDelegate = OnSessionEventHandle;
            _sesstionPushDelegate = OnServerPushHandle;
            ResponseDelegate = OnResponseDelegate;
            PushMsgDelagate = OnPushMsgDelegate;

            _sesstionPushDelegatePtr = Marshal.GetFunctionPointerForDelegate(_sesstionPushDelegate);
            _sessionDelegatePtr = Marshal.GetFunctionPointerForDelegate(_sessionDelegate);
            _responseDelegatePtr = Marshal.GetFunctionPointerForDelegate(ResponseDelegate);
            _pushMsgDelagatePtr = Marshal.GetFunctionPointerForDelegate(PushMsgDelagate);
        }


        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same release whether called from Dispose or from the finalizer, and always
        /// returns true.
        /// </summary>
        protected virtual bool Dispose(bool disposing)
        {
            if (!disposed)
            {
                ReleaseSession();
                _timerHeatBeat.Dispose();
                disposed = true;
            }

            return true;
        }

        ~SessionClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// Prefers the client UdID over the given prefix. With UdID "u1" and traceId 7 the result
        /// is "u1_7"; with no auth or an empty UdID, value "x" gives "x_7".
        /// </summary>
        private string GetTraceId(string value, int traceId)
        {
            if (CurrentAuth != null && !string.IsNullOrEmpty(CurrentAuth.ClienInfo.UdID))
            {
                return string.Format("{0}_{1}", CurrentAuth.ClienInfo.UdID, traceId);
            }
            
            return string.Format("{0}_{1}", value, traceId);
        }

        /// <summary>
        /// An empty trace id is replaced by a GUID in "N" form, which is 32 hex digits with no
        /// hyphens. The version is whichever one InitAuth settled on, V3 or V4.
        /// </summary>
        private AuthHead GetHead(string traceId="")
        {
            AuthHead head = new AuthHead();
            if (string.IsNullOrEmpty(traceId))
            {
                traceId = Guid.NewGuid().ToString("N");
            }
            head.TraceID = traceId;
            head.Version = (int)GmsSharp.Instance.GetLicenseVersion();
            return head;
        }

        /// <summary>
        /// Invoked by native code. Header and body are read as UTF-8 using the given lengths, the
        /// header JSON becomes a ResponseHeadExt, and PushHandler is raised on the same thread.
        /// </summary>
        private void OnServerPushHandle(IntPtr hSession, IntPtr header, UInt32 headerLength, IntPtr body, UInt32 bodyLength)
        {
            var bodyStr = PtrToStringUTF8(body, (int)bodyLength);
            var bodyHeadStr = PtrToStringUTF8(header, (int)headerLength);
            var head = JsonSerializer.Deserialize<ResponseHeadExt>(bodyHeadStr);
            PushHandler?.Invoke(new ResponsePack() { Head = head, Body = bodyStr, IsPushPack = true });
        }

        
        /// <summary>
        /// Codes not defined in GmsConnectErrorType collapse to UnkonwError, so handlers never see
        /// an out-of-range value. GetSessionEvent does the same for SessoionEvent.
        /// </summary>
        private GmsConnectErrorType GetConnectErrorType(int errorType)
        {
            if (System.Enum.IsDefined(typeof(GmsConnectErrorType), errorType))
            {
                return (GmsConnectErrorType)errorType;
            }

            return GmsConnectErrorType.UnkonwError;
        }

        private SessoionEvent GetSessionEvent(int eventCode)
        {
            if (System.Enum.IsDefined(typeof(SessoionEvent), eventCode))
            {
                return (SessoionEvent)eventCode;
            }

            return SessoionEvent.UnkonwError;
        }

        /// <summary>
        /// Turns a raw session event into ConnectMessageEventArgs and updates the session state.
        /// Any exception here is logged rather than passed back to the caller.
        /// </summary>
        private void ProcessSessionEvent(int sessinEvent, int error, string msg)
        {
            try
            {
                var sessionEvent = GetSessionEvent(sessinEvent);
                ConnectMessageEventArgs connectInfo = new ConnectMessageEventArgs()
                {
                    Code = sessionEvent,
                    ErrorType = GetConnectErrorType(error)
                };
                // Any event other than Ready, errors included, puts the state back to Created, so
                // sends are refused until the next Ready. An AuthExpired error also flags the
                // current auth model, and later Connect calls refuse that model.
                if (sessionEvent != SessoionEvent.Ready)
                {
                    connectInfo.Message = msg;
                    if(CurrentAuth != null && connectInfo.ErrorType == GmsConnectErrorType.AuthExpired)
                    {
                        CurrentAuth.IsExpired = true;
                    }
                    _gmsSessionState = GMSSessionState.Created;
                }
                else
                {
                    _gmsSessionState = GMSSessionState.Ready;
                }
                // Subscribers run on the thread pool instead of the callback thread. An exception
                // thrown by a handler stays inside the task and is not caught by the catch below.
                Task.Run(() =>
                {
                    Conneced?.Invoke(connectInfo);
                });
            }
            catch (Exception ex)
            {
                GmsSharp.Instance.LoggerInfo($"GMS Create Session Failed, pError = {ex.Message}");
            }
        }

        /// <summary>
        /// Runs on a native thread; a non-zero result raises a pack with IsBad and ContextId set and
        /// no head or body.
        /// </summary>
        private void OnResponseDelegate(IntPtr pContent, Int32 result, IntPtr header, UInt32 headLength, IntPtr body, UInt32 bodyLength)
        {
            if (result == (int)GmsConnectErrorType.NoError)
            {
                // The reads use the given lengths, so the native buffers need no terminator. The
                // head JSON is parsed before the event is raised.
                var bodyStr = PtrToStringUTF8(body, (int)bodyLength);
                var bodyHeadStr = PtrToStringUTF8(header, (int)headLength);
                var head = JsonSerializer.Deserialize<ResponseHeadExt>(bodyHeadStr);
                DataPackReceived?.Invoke(new ResponsePack() { Head = head, Body = bodyStr, ContextId = pContent });
            }
            else
            {
                DataPackReceived?.Invoke(new ResponsePack() { IsBad = true, ContextId = pContent });
            }
        }


        private void OnPushMsgDelegate(IntPtr pContent, Int32 result)
        {

        }

        private void OnHeatBeatTimer(object sender, ElapsedEventArgs e)
        {
            // Fires on a timer thread every 10 seconds and uses whatever handle the last Connect
            // stored.
            GmsPInvoke.SendEmptyPackage(_sessionhandler);
        }

        
        /// <summary>
        /// Thread-safe increment; each caller receives the value its own increment produced.
        /// </summary>
        public static Int32 CreateInstanceID()
        {
            return Interlocked.Increment(ref _instanceId);
        }
        
        /// <summary>
        /// Needs an initialized SDK and an auth model that is not flagged expired; otherwise it
        /// only logs and returns. The old session is released before the new one is created.
        /// Finishing without an error means only that the connect was started, because Ready
        /// arrives later as a session event.
        /// </summary>
        public void Connect(ServerInfoModel serverInfo)
        {
            if (!GmsSharp.Instance.IsInitialized())
            {
                GmsSharp.Instance.LoggerInfo("GMS should been initialized!");
                return;
            }
            CurrentAuth = GmsSharp.Instance.GetAuthInfoModel();
            if(CurrentAuth != null && CurrentAuth.IsExpired)
            {
                GmsSharp.Instance.LoggerInfo("please update the auth passport!");
                return;
            }
            ServerInfo = serverInfo;
            ReleaseSession();
            var serverInfoJson = JsonSerializer.Serialize(serverInfo, new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            });

            var serverHeadJson = JsonSerializer.Serialize(GetHead());

            try
            {
                // The server JSON is passed without a length, so it is built with a terminator,
                // while the head is passed with its byte count instead. Both buffers stay pinned
                // only until these calls return.
                using (PinnedBytes serverHandle = new PinnedBytes(serverInfoJson, System.Text.Encoding.UTF8, true))
                {
                    using (PinnedBytes reqHeadByteHandle = new PinnedBytes(serverHeadJson, System.Text.Encoding.UTF8))
                    {
                        _sessionhandler = GmsPInvoke.CreateSession(serverHandle.GetSourcePtr(0), _sessionDelegatePtr, _sesstionPushDelegatePtr, out var pError);

                        // A non-zero error returns before the timer is touched; _sessionhandler
                        // keeps whatever CreateSession returned.
                        if (pError != 0)
                        {
                            GmsSharp.Instance.LoggerInfo($"GMS Create Session Failed, pError = {pError}");
                            return;
                        }

                        if (GmsPInvoke.ConnectSessionAsync(_sessionhandler, reqHeadByteHandle.GetSourcePtr(0), (uint)reqHeadByteHandle.GetBytesCount()))
                        {
                            // Removing before adding keeps exactly one heartbeat handler, however
                            // many times Connect succeeds.
                            _timerHeatBeat.Elapsed -= OnHeatBeatTimer;
                            _timerHeatBeat.Elapsed += OnHeatBeatTimer;
                            _timerHeatBeat.Start();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                GmsSharp.Instance.LoggerInfo("SessionClient.Connect:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns false when the SDK is not initialized, the session is not Ready, or the native
        /// call throws; otherwise it returns what DoRequestAsync reports. The reply comes later
        /// through OnResponseDelegate and carries the same contextPtr.
        /// </summary>
        public bool SendRequest(ushort requestId, string body, IntPtr contextPtr, string traceId = "")
        {
            if (!GmsSharp.Instance.IsInitialized())
            {
                GmsSharp.Instance.LoggerInfo("GMS should been itialized!");
                return false;
            }

            var result = false;
            if (_gmsSessionState == GMSSessionState.Ready)
            {

                var reqHeadJson = JsonSerializer.Serialize(GetHead(traceId));
                // The head is terminated and passed without a length, while the body is passed
                // with its byte count. Both are unpinned as soon as DoRequestAsync returns.
                using (PinnedBytes reqHeadByteHandle = new PinnedBytes(reqHeadJson, System.Text.Encoding.UTF8, true))
                {
                    using (PinnedBytes reqJsonByteHandle = new PinnedBytes(body, System.Text.Encoding.UTF8))
                    {

                        try
                        {
                            result = GmsPInvoke.DoRequestAsync(_sessionhandler, contextPtr, _responseDelegatePtr,
                                RequestTimeout, requestId, reqHeadByteHandle.GetSourcePtr(0),
                                reqJsonByteHandle.GetSourcePtr(0), (uint)reqJsonByteHandle.GetBytesCount());
                        }
                        catch (Exception ex)
                        {

                            GmsSharp.Instance.LoggerInfo("【Error】:SendRequest:" + ex.Message);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Follows the same gating and return rules as SendRequest, but the head always gets a new
        /// GUID trace id and completion is reported to OnPushMsgDelegate.
        /// </summary>
        public bool SendPushMessage(ushort requestId, string body, IntPtr contextPtr)
        {
            if (!GmsSharp.Instance.IsInitialized())
            {
                GmsSharp.Instance.LoggerInfo("GMS should been itialized!");
                return false;
            }
            var result = false;
            if (_gmsSessionState == GMSSessionState.Ready)
            {
                var reqHeadJson = JsonSerializer.Serialize(GetHead());
                try
                {
                    using (PinnedBytes reqHeadByteHandle = new PinnedBytes(reqHeadJson, System.Text.Encoding.UTF8, true))
                    {
                        using (PinnedBytes reqJsonByteHandle = new PinnedBytes(body, System.Text.Encoding.UTF8))
                        {
                            result = GmsPInvoke.PushGmsMessage(_sessionhandler, contextPtr, _pushMsgDelagatePtr,
                                RequestTimeout, requestId, reqHeadByteHandle.GetSourcePtr(0),
                                reqJsonByteHandle.GetSourcePtr(0), (uint)reqJsonByteHandle.GetBytesCount());

                        }

                    }

                }
                catch (Exception ex)
                {

                    GmsSharp.Instance.LoggerInfo("【Error】:SendRequest:" + ex.Message);
                }
            }

            return result;
        }


    }
}
