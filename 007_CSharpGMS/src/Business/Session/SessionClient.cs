/*
 * Wraps one native session: it creates and connects the session, sends requests and push messages
 * through it, and turns native callbacks into .NET events. The constructor builds four delegates
 * and takes function pointers to them, and the delegates are kept in fields so they stay alive
 * while native code holds the pointers. Connect must run after GmsSharp is initialized; it calls
 * ReleaseSession, creates a new session and, once the async connect is accepted, starts a
 * 10-second heartbeat. SendRequest and SendPushMessage act only while the native state is Ready,
 * and replies come back on a native callback that raises DataPackReceived with the caller's
 * context pointer.
 */
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Events;
using CSharpGMS.Business.Resposne;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Timers;

namespace CSharpGMS.Business.Session;

public partial class SessionClient:IDisposable
{
    private bool disposed = false;

    /// <summary>
    /// Shared by all instances; CreateInstanceID increments it atomically, giving each connect
    /// header a distinct trace number.
    /// </summary>
    private static int _instanceId = 0;

    /// <summary>
    /// Timeout in seconds, passed to both DoRequestAsync and PushGmsMessage.
    /// </summary>
    public uint RequestTimeout { get; set; } = 3;

    /// <summary>
    /// Prefix of every trace_id; with trace number 5 the header becomes "V4_5".
    /// </summary>
    public string TagFlag { get; set; } = "V4";

    /// <summary>
    /// Each delegate field must stay referenced for the object's lifetime, because only its IntPtr
    /// is handed to native code and a collected delegate would leave that pointer dangling.
    /// </summary>
    private readonly GmsHandlers.SessionEventDelegate _sessionDelegate;

    private readonly IntPtr _sessionDelegatePtr;

    private readonly GmsHandlers.ServerPushDelegate _sesstionPushDelegate;

    private readonly IntPtr _sesstionPushDelegatePtr;

    private GmsHandlers.ResponseDelegate ResponseDelegate { get; set; }

    private readonly IntPtr _responseDelegatePtr;

    private GmsHandlers.PushMsgDelegate PushMsgDelagate { get; set; }

    private readonly IntPtr _pushMsgDelagatePtr;

    /// <summary>
    /// Native session handle; it stays zero until Connect creates a session.
    /// </summary>
    private IntPtr _sessionhandler = IntPtr.Zero;

    private ServerInfoModel ServerInfo { get; set; } = new ServerInfoModel();

    /// <summary>
    /// Fires every 10,000 ms once Connect starts it; it is disposed in Dispose.
    /// </summary>
    private readonly System.Timers.Timer _timerHeatBeat = new System.Timers.Timer(10000);

    public SessionClient()
    {
        _sessionDelegate = new GmsHandlers.SessionEventDelegate(OnSessionEventHandle);
        _sesstionPushDelegate = new GmsHandlers.ServerPushDelegate(OnServerPushHandle);
        ResponseDelegate = new GmsHandlers.ResponseDelegate(OnResponseDelegate);
        PushMsgDelagate = new GmsHandlers.PushMsgDelegate(OnPushMsgDelegate);

        _sesstionPushDelegatePtr = Marshal.GetFunctionPointerForDelegate(_sesstionPushDelegate);
        _sessionDelegatePtr = Marshal.GetFunctionPointerForDelegate(_sessionDelegate);
        _responseDelegatePtr = Marshal.GetFunctionPointerForDelegate(ResponseDelegate);
        _pushMsgDelagatePtr = Marshal.GetFunctionPointerForDelegate(PushMsgDelagate);
    }

    #region 实现IDisposable 接口
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposing argument is not consulted: both the finalizer and an explicit Dispose release
    /// the session and the timer, and the flag stops this from happening a second time.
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
    #endregion

    /// <summary>
    /// 推送委托
    /// </summary>
    public event NotifyDataPush PushHandler;

    /// <summary>
    /// 连接事件
    /// </summary>
    public event ConnectEventNofity Conneced;

    public event PackReceivedEventHandler DataPackReceived;

    /// <summary>
    /// 获取TraceID
    /// </summary>
    private string GetTraceId(string value, int traceId)
    {
        // Joins the value and number with an underscore, e.g. ("V4", 12) gives "V4_12".
        return string.Format("{0}_{1}", value, traceId);
    }

    /// <summary>
    /// 创建请求头
    /// </summary>
    private AuthHead GetHead(string business, int traceId)
    {
        return new AuthHead { TraceID = GetTraceId(business, traceId) };
    }

    /// <summary>
    /// Native push callback: decodes the body and header as UTF-8 using the byte lengths it is
    /// given, parses the header JSON and raises PushHandler with IsPushPack set.
    /// </summary>
    private void OnServerPushHandle(IntPtr hSession, IntPtr header, uint headerLength, IntPtr body, uint bodyLength)
    {
        var str = Marshal.PtrToStringUTF8(body, (int)bodyLength);
        var resHead = JsonSerializer.Deserialize<ResponseHeadExt>(Marshal.PtrToStringUTF8(header, (int)headerLength));
        PushHandler?.Invoke(new ResponsePack()
        {
            Head = resHead,
            Body = str,
            IsPushPack = true
        });
    }

    /// <summary>
    /// Response callback for DoRequestAsync; pContent is the context pointer the caller gave
    /// SendRequest, handed back so the reply can be matched to its request.
    /// </summary>
    private void OnResponseDelegate(IntPtr pContent, int result, IntPtr header, uint headLength, IntPtr body, uint bodyLength)
    {
        // A nonzero result yields a pack with only IsBad and ContextId set: no head or body.
        if (result == 0)
        {
            var responseBodyStr = Marshal.PtrToStringUTF8(body, (int)bodyLength);
            var resHead = JsonSerializer.Deserialize<ResponseHeadExt>(Marshal.PtrToStringUTF8(header, (int)headLength));
            DataPackReceived?.Invoke(new ResponsePack()
            {
                Head = resHead,
                Body = responseBodyStr,
                ContextId = pContent
            }); //返回数据
        }
        else
        {
            DataPackReceived?.Invoke(new ResponsePack
            {
                IsBad = true,
                ContextId = pContent
            }); //返回失败
        }

    }

    /// <summary>
    /// 消息推送回调
    /// </summary>
    private void OnPushMsgDelegate(IntPtr pContent, int result)
    {

    }

    /// <summary>
    /// Heartbeat tick: sends an empty package only when the native state equals
    /// GMSSessionState.Ready (value 3); in any other state the tick does nothing.
    /// </summary>
    private void OnHeatBeatTimer(object sender, ElapsedEventArgs e)
    {
        if (GmsPInvoke.GetSessionState(_sessionhandler) == (int)Enum.GMSSessionState.Ready)
        {
            GmsPInvoke.SendEmptyPackage(_sessionhandler);
        }
    }

    /// <summary>
    /// Returns 1 on the first call, 2 on the next and so on, incremented atomically across threads.
    /// </summary>
    public static int CreateInstanceID()
    {
        return Interlocked.Increment(ref _instanceId);
    }

    /// <summary>
    /// 连接
    /// </summary>
    public void Connect(ServerInfoModel serverInfo)
    {
        // Without initialization the call only logs and returns, leaving the current handle and
        // timer untouched.
        if (!GmsSharp.Instance.IsInitialized())
        {
            GmsSharp.Instance.LoggerInfo("GMS should been initialized!");
            return;
        }
        ServerInfo = serverInfo;
        ReleaseSession();
        var serverInfoJson = JsonSerializer.Serialize(serverInfo);
        // The connect header takes a fresh instance number, e.g. "V4_1" on the first Connect in
        // the process.
        var heatBeatJson = JsonSerializer.Serialize(GetHead(TagFlag, CreateInstanceID()));
        try
        {
            // The server JSON is sent null-terminated with no length, while the auth head is sent
            // unterminated with its byte count; both stay pinned until the try block ends.
            using var pinnedServerInfoPtr = new PinnedBytes(serverInfoJson, Encoding.UTF8, true);
            using var pinnedAuthHead = new PinnedBytes(heatBeatJson, Encoding.UTF8, false);
            _sessionhandler = GmsPInvoke.CreateSession(pinnedServerInfoPtr.GetSourcePtr(0), _sessionDelegatePtr, _sesstionPushDelegatePtr, out var pError);
            // A nonzero error code is logged and the method returns before ConnectSessionAsync is
            // called.
            if (pError != 0)
            {
                GmsSharp.Instance.LoggerInfo($"GMS Create Session Failed, pError = {pError}");
                return;
            }

            // The heartbeat starts only when the library accepts the async connect; the connection
            // outcome arrives later through the event callback given to CreateSession.
            if (GmsPInvoke.ConnectSessionAsync(_sessionhandler, pinnedAuthHead.GetSourcePtr(0), (uint)pinnedAuthHead.GetBytesCount()))
            {
                _timerHeatBeat.Elapsed += new System.Timers.ElapsedEventHandler(OnHeatBeatTimer);
                _timerHeatBeat.Start();
            }
        }
        catch (Exception x)
        {
            GmsSharp.Instance.LoggerInfo("InitSDK:" + x.Message);
        }

    }

    /// <summary>
    /// 请求
    /// </summary>
    public bool SendRequest(ushort requestId, string body, IntPtr contextPtr)
    {
        // Returns false when the SDK is uninitialized, the session is not Ready, or the native
        // call fails or throws; true only means DoRequestAsync accepted the request, and the reply
        // arrives later through OnResponseDelegate.
        if (!GmsSharp.Instance.IsInitialized())
        {
            GmsSharp.Instance.LoggerInfo("GMS should been itialized!");
            return false;
        }
        bool result = false;
        if (GmsPInvoke.GetSessionState(_sessionhandler) == (int)Enum.GMSSessionState.Ready)
        {
            //初始化callback function的指针

            var authHeadJson = JsonSerializer.Serialize(GetHead(TagFlag, contextPtr.ToInt32()));
            // The header is null-terminated and passed without a length, and the body goes with
            // its byte count. The trace number is the context pointer as an int, e.g. pointer 42
            // gives trace_id "V4_42".
            using var pinnedAuthHead = new PinnedBytes(authHeadJson, Encoding.UTF8, true);
            using var pinnedBodySource = new PinnedBytes(body, Encoding.UTF8, false);
            try
            {
                // Every request shares one response callback pointer, so replies are told apart
                // only by contextPtr.
                result = GmsPInvoke.DoRequestAsync(_sessionhandler, contextPtr, _responseDelegatePtr, RequestTimeout, requestId,
                                pinnedAuthHead.GetSourcePtr(0), pinnedBodySource.GetSourcePtr(0), (uint)pinnedBodySource.GetBytesCount());

            }
            catch (Exception x)
            {
                GmsSharp.Instance.LoggerInfo("【Error】:SendRequest:" + x.Message);
            }
        }
        return result;
    }


    /// <summary>
    /// Applies the same checks and header as SendRequest but calls PushGmsMessage, whose result is
    /// reported through OnPushMsgDelegate.
    /// </summary>
    public bool SendPushMessage(ushort requestId, string body, IntPtr contextPtr)
    {
        if (!GmsSharp.Instance.IsInitialized())
        {
            GmsSharp.Instance.LoggerInfo("GMS should been itialized!");
            return false;
        }
        bool result = false;
        if (GmsPInvoke.GetSessionState(_sessionhandler) == (int)Enum.GMSSessionState.Ready)
        {
            //初始化callback function的指针

            var authHeadJson = JsonSerializer.Serialize(GetHead(TagFlag, contextPtr.ToInt32()));
            try
            {
                using var pinnedAuthHead = new PinnedBytes(authHeadJson, Encoding.UTF8, true);
                using var pinnedBodySource = new PinnedBytes(body, Encoding.UTF8, false);
                result = GmsPInvoke.PushGmsMessage(_sessionhandler, contextPtr, _pushMsgDelagatePtr, RequestTimeout, requestId,
                                pinnedAuthHead.GetSourcePtr(0), pinnedBodySource.GetSourcePtr(0), (uint)pinnedBodySource.GetBytesCount());

            }
            catch (Exception x)
            {
                GmsSharp.Instance.LoggerInfo("【Error】:SendRequest:" + x.Message);
            }
        }
        return result;
    }
}
