/*
 * Keeps one process-wide link to a peer process over an HBusManage bus, through which JSON
 * requests, responses and pushes pass in both directions. Each outgoing request gets a fresh
 * numeric id, and its action name is recorded so the incoming response can be matched. For window
 * creation, the caller polls a shared dictionary that the response handler fills. Incoming
 * requests are moved onto the WPF dispatcher and routed by their "action" field. The handlers
 * raise events for subscribers, switch the colour theme, save layout windows, or reply and shut
 * the application down.
 */
using HBW;
using Weldalio.Util;
using System;

using Flight.Base;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.IntelligenceTrade;
using Weldalio.Core;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.Sdk.IntelligenceTrade
{
    /// <summary>
    /// IntelliTradeIPC有序请求/响应
    /// </summary>
    public class IntelliTradeIPC : IDisposable
    {
        /// <summary>
        /// Set after the first Dispose so the bus is disposed only once, whether Dispose or the
        /// finalizer runs first.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// The one bus connection; the constructor attaches its three callbacks, and every send in
        /// this class goes through it.
        /// </summary>
        private readonly HBusManage _hBus = new HBusManage();

        /// <summary>
        /// Static because it guards the static _instance during lazy creation.
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Last issued request id, raised with Interlocked.Increment so concurrent callers each get
        /// a distinct id; the first request gets 1.
        /// </summary>
        private int _requestID = 0;

        #region constructor

        private static IntelliTradeIPC _instance;
        public static IntelliTradeIPC Instance
        {
            get
            {
                // Double-checked locking: this unlocked read is the fast path once the instance
                // exists, and the second check inside the lock stops two threads that both saw
                // null from building two instances.
                if (_instance != null) return _instance;
                lock (_lockObj)
                {
                    if (_instance != null) return _instance;
                    _instance = new IntelliTradeIPC();
                    return _instance;
                }
            }
        }

        /// <summary>
        /// These events are raised from the request handlers, which run inside the dispatcher
        /// callback of OnHandleRequest, so subscribers run on the UI thread.
        /// </summary>
        public event Action<Security> LinkCode;
        public event Action<LoginArg> LoginAccount;
        public event Action<LogOutArg> LogoutAccount;
        public event Action<LogOutArg> DeleteAccount;

        public event Action<WindowUpdateArg> HandleWindowUpdate; //更新窗体属性
        public event Action<WindowCreateArg> HandleCreateWindow; //创建远程嵌入窗体

        /// <summary>
        /// Private so Instance is the only way to get an object; the bus callbacks are attached
        /// here, before any message can reach this instance.
        /// </summary>
        private IntelliTradeIPC()
        {
            //HBUS
            _hBus.OnHandleRequest += OnHandleRequest;
            _hBus.OnHandleResponse += OnHandleResponse;
            _hBus.OnHandlePush += OnHandlePush;
        }
        #endregion

        #region request/response
        /// <summary>
        /// Request id to action name, written by SendRequest and read by OnHandleResponse to decide
        /// how a response should be interpreted; guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, string> _dicRequestActionType = new Dictionary<int, string>();
        /// <summary>
        /// Sends "createwnd" for a cef window under parentHwnd and waits for the peer's handle. It
        /// returns IntPtr.Zero on an error result, a timeout, missing or non-numeric data, or any
        /// exception. Example: a reply with result.hwnd 1312 is stored by AddRsp as the string
        /// "1312", parsed to 1312 here and returned as new IntPtr(1312).
        /// </summary>
        public async Task<IntPtr> CreateCefWindow(IntPtr parentHwnd, string url, double left, double top, double width, double height)
        {
            try
            {
                int requestId = Interlocked.Increment(ref _requestID);

                string request = JsonHelper.SerializeObjectByModel(new
                {
                    id = requestId,
                    action = "createwnd",
                    wndtype = "cef",
                    url = url,
                    parent = parentHwnd.ToInt64(),
                    left = left,
                    top = top,
                    width = width,
                    height = height,
                });

                // SendRequest records "createwnd" for this id before sending, so OnHandleResponse
                // will pass the reply to AddRsp, where WaitResponse can find it.
                SendRequest(request, requestId, "createwnd");
                var resultInfo = await WaitResponse(requestId);
                // Data is the hwnd text from the response, or null when the response lacked result
                // or hwnd.
                if (resultInfo.IsError || resultInfo.Data == null || !long.TryParse(resultInfo.Data.ToString(), out long sdkHwnd))
                {
                    return IntPtr.Zero;
                }
                else
                {
                    return new IntPtr(sdkHwnd);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Fire-and-forget: no wait for a reply. Any response is only logged by OnHandleResponse,
        /// because only createwnd replies are stored.
        /// </summary>
        public void NavigateCefUrl(IntPtr cefHwnd, string url)
        {
            try
            {
                int requestId = Interlocked.Increment(ref _requestID);

                string request = JsonHelper.SerializeObjectByModel(new
                {
                    id = requestId,
                    action = "navigateurl",
                    hwnd = cefHwnd.ToInt64(),
                    url = url
                });

                SendRequest(request, requestId, "navigateurl");
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Sends "setpos" with flag 0 and does not wait for a reply; failures are logged, not
        /// thrown.
        /// </summary>
        public void UpdateWindowSetting(IntPtr hwnd, double left, double top, double width, double height)
        {
            try
            {
                int requestId = Interlocked.Increment(ref _requestID);

                string request = JsonHelper.SerializeObjectByModel(new
                {
                    id = requestId,
                    action = "setpos",
                    flag = 0,
                    hwnd = hwnd.ToInt64(),
                    left = left,
                    top = top,
                    width = width,
                    height = height,
                });

                SendRequest(request, requestId, "setpos");
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike the window methods, there is no try/catch here, so an exception from reading
        /// security or from sending reaches the caller.
        /// </summary>
        public void SetPrice(Security security, double price)
        {
            int requestId = Interlocked.Increment(ref _requestID);

            string request = JsonHelper.SerializeObjectByModel(new
            {
                id = requestId,
                action = "setprice",
                code = security.Code.ToString(),
                market = security.Market.OldIdOrNewMarket,
                price = price
            });

            SendRequest(request, requestId, "setprice");
        }

        /// <summary>
        /// Same request shape as SetPrice without the price; also unwrapped, so exceptions reach
        /// the caller.
        /// </summary>
        public void SetCode(Security security)
        {
            int requestId = Interlocked.Increment(ref _requestID);

            string request = JsonHelper.SerializeObjectByModel(new
            {
                id = requestId,
                action = "setcode",
                code = security.Code.ToString(),
                market = security.Market.OldIdOrNewMarket,
            });

            SendRequest(request, requestId, "setcode");
        }
        #endregion

        #region push
        /// <summary>
        /// A push carries no id, so no reply is expected or matched; the type sent here is always
        /// "logout".
        /// </summary>
        public void NotifyAccount(BrokerAccount brokerAccount)
        {
            string request = JsonHelper.SerializeObjectByModel(new
            {
                action = "notifyaccount",
                type = "logout",
                account = brokerAccount.AccountID,
                companyid = brokerAccount.CompanyID,
                counterid = brokerAccount.CounterID,
                password = ""
            });
            LogHelper.Quote.LogInfo("SendPush: " + request);
            _hBus.SendPush(request);
        }

        /// <summary>
        /// resultType is passed through unchanged as the push "type", and errorMsg goes into the
        /// "error" field.
        /// </summary>
        public void OnRtnLoginQuoteAccount(string account, string resultType, string errorMsg)
        {
            string request = JsonHelper.SerializeObjectByModel(new
            {
                action = "notifyaccount",
                type = resultType, //login/logout
                account,
                error = errorMsg,
            });
            LogHelper.Quote.LogInfo("SendPush: " + request);
            _hBus.SendPush(request);
        }
        #endregion 

        #region response

        /// <summary>
        /// errorCode "0" yields a result object with the account. Any other code yields an error
        /// object with number and message. Example: the handlers' catch blocks pass "-1", giving
        /// {"id":..., "error":{"number":"-1","message":"... exception"}}. requestId echoes the
        /// peer's own id so it can match the reply.
        /// </summary>
        public void RspNotifyAccount(string requestId, string account, string errorCode, string errorMsg)
        {
            string response;
            if (string.Equals(errorCode, "0"))
            {
                response = JsonHelper.SerializeObjectByModel(new
                {
                    id = requestId,
                    result = new
                    {
                        account
                    }
                });
            }
            else
            {
                response = JsonHelper.SerializeObjectByModel(new
                {
                    id = requestId,
                    error = new
                    {
                        number = errorCode,
                        message = errorMsg
                    }
                });
            }
            SendResponse(response);
        }

        /// <summary>
        /// Replies to a peer "createwnd" request with the created window handle under result.hwnd.
        /// </summary>
        public void RspCreateWindow(string requestId, long winHwnd)
        {
            string response = JsonHelper.SerializeObjectByModel(new
            {
                id = requestId,
                result = new
                {
                    hwnd = winHwnd
                }
            });
            SendResponse(response);
        }
        #endregion

        #region handle hbus message
        /// <summary>
        /// Moved onto the thread pool so the bus callback returns at once; empty pushes are
        /// ignored, and others are only logged.
        /// </summary>
        private void OnHandlePush(string strPush, bool bAsyn)
        {
            Task.Run(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(strPush)) return;
                    LogHelper.Quote.LogInfo("OnHandlePush " + strPush);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError(ex.ToString());
                }
            });
        }

        /// <summary>
        /// Runs on the bus callback thread. A reply whose id is not an integer, or was not issued
        /// by SendRequest, is dropped. A missing id throws, and the exception is caught and logged
        /// below.
        /// </summary>
        private void OnHandleResponse(string strRequest, bool bAsyn)
        {
            LogHelper.Quote.LogInfo("OnHandleResponse " + strRequest);
            try
            {
                JObject jOb = JsonHelper.GetJObjectByString(strRequest);
                if (!int.TryParse(jOb["id"].ToString(), out int id))
                {
                    return;
                }

                string action;
                // Locked because SendRequest writes this dictionary from caller threads.
                lock (_dicRequestActionType)
                {
                    if (!_dicRequestActionType.TryGetValue(id, out action))
                    {
                        return;
                    }
                }

                // Only createwnd replies are handed to a waiter; replies to navigateurl, setpos,
                // setprice and setcode are just logged above.
                if (action == "createwnd")  //创建窗体
                {
                    // The null-conditional reads give null when result or hwnd is absent, which
                    // CreateCefWindow turns into IntPtr.Zero.
                    string hwndData = jOb["result"]?["hwnd"]?.ToString();
                    AddRsp(id, 0, "", hwndData);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                return;
            }
        }

        /// <summary>
        /// InvokeAsync queues the work on the WPF UI thread, because handlers touch application
        /// resources, windows and Shutdown. Exceptions in any handler are caught and logged here.
        /// </summary>
        private void OnHandleRequest(string strRequest, bool bAsyn)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // Logged through MaskSecrets because loginaccount requests carry password and
                    // pin values.
                    LogHelper.Quote.LogInfo("OnHandleRequest " + MaskSecrets(strRequest));
                    JObject jOb = JsonHelper.GetJObjectByString(strRequest);
                    if (jOb == null)
                    {
                        return;
                    }

                    // A request without "action" throws here and is logged; an action not listed
                    // below is ignored with no reply.
                    string action = jOb["action"].ToString();
                    switch (action)
                    {
                        case "loginaccount":
                            {
                                HandleReqLoginAccount(jOb);
                                break;
                            }
                        case "notifyaccount":
                            {
                                HandleReqNotifyAccount(jOb);
                                break;
                            }
                        case "deleteaccount":
                            {
                                HandleReqDeleteAccount(jOb);
                                break;
                            }
                        case "setcode":
                            {
                                HandleReqLinkCode(jOb);
                                break;
                            }
                        case "setpos":
                            {
                                HandleReqWindowUpdate(jOb);
                                break;
                            }
                        case "createwnd":
                            {
                                HandleReqCreateWindow(jOb);
                                break;
                            }
                        case "setskin":
                            {
                                HandleReqSetSkin(jOb);
                                break;
                            }
                        case "closefutures":
                            {
                                HandleReqExit(jOb);
                                break;
                            }
                        case "saveconfig":
                            {
                                HandleReqSaveConfig(jOb);
                                break;
                            }

                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError(ex.ToString());
                }
            });
        }

        /// <summary>
        /// id and account are read outside the try so the catch can reply with them; if either is
        /// missing, the exception reaches OnHandleRequest and no reply is sent. A non-integer
        /// counterid is logged and dropped without a reply. pin is optional, but password must be
        /// present or the catch replies with error -1.
        /// </summary>
        private void HandleReqLoginAccount(JObject jOb)
        {
            string requestId = jOb["id"].ToString();
            string account = jOb["account"].ToString();
            try
            {
                var companyid = jOb["companyid"].ToString();
                if (!int.TryParse(jOb["counterid"].ToString(), out int counterid))
                {
                    LogHelper.Quote.LogError($"notifyaccount counterid error: {MaskSecrets(jOb.ToString())}");
                    return;
                }
                var password = jOb["password"].ToString();
                var pin = jOb["pin"]?.ToString();
                LoginArg loginArg = new LoginArg()
                {
                    Id = requestId,
                    CompanyId = companyid,
                    CounterId = counterid,
                    AccountId = account,
                    Password = password,
                    Pin = pin
                };
                LoginAccount?.Invoke(loginArg);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"notifyaccount exception: {ex.ToString()}");
                RspNotifyAccount(requestId, account, "-1", "notifyaccount exception");
            }
        }

        /// <summary>
        /// Builds a logout argument, but only type "logout" raises LogoutAccount; any other type is
        /// parsed and then ignored without a reply.
        /// </summary>
        private void HandleReqNotifyAccount(JObject jOb)
        {
            string requestId = jOb["id"].ToString();
            string account = jOb["account"].ToString();
            try
            {
                string type = jOb["type"].ToString();
                var companyid = jOb["companyid"].ToString();
                if (!int.TryParse(jOb["counterid"].ToString(), out int counterid))
                {
                    LogHelper.Quote.LogError($"notifyaccount counterid error: {jOb.ToString()}");
                    return;
                }

                LogOutArg logoutArg = new LogOutArg()
                {
                    Id = requestId,
                    CompanyId = companyid,
                    CounterId = counterid,
                    AccountId = account
                };

                // The type check happens after counterid parsing, so a bad counterid is logged
                // even for types that would be ignored.
                if (type == "logout")
                {
                    LogoutAccount?.Invoke(logoutArg);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"notifyaccount exception: {ex.ToString()}");
                RspNotifyAccount(requestId, account, "-1", "notifyaccount exception");
            }
        }

        /// <summary>
        /// Same parsing and error replies as the notify handler, but it always raises DeleteAccount
        /// once the fields parse.
        /// </summary>
        private void HandleReqDeleteAccount(JObject jOb)
        {
            string requestId = jOb["id"].ToString();
            string account = jOb["account"].ToString();
            try
            {
                var companyid = jOb["companyid"].ToString();
                if (!int.TryParse(jOb["counterid"].ToString(), out int counterid))
                {
                    LogHelper.Quote.LogError($"deleteaccount counterid error: {jOb.ToString()}");
                    return;
                }

                LogOutArg logoutArg = new LogOutArg()
                {
                    Id = requestId,
                    CompanyId = companyid,
                    CounterId = counterid,
                    AccountId = account
                };

                DeleteAccount?.Invoke(logoutArg);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"deleteaccount exception: {ex.ToString()}");
                RspNotifyAccount(requestId, account, "-1", "deleteaccount exception");
            }
        }

        /// <summary>
        /// minwidth and minheight are optional: a missing key gives null, TryParse fails, and the
        /// value stays 0. The other keys must exist or ToString throws. Unparseable numbers become
        /// 0 rather than rejecting the request. No reply is sent here; RspCreateWindow builds that
        /// reply.
        /// </summary>
        private void HandleReqCreateWindow(JObject jOb)
        {
            string requestId = jOb["id"].ToString();
            var type = jOb["wndtype"].ToString();
            double.TryParse(jOb["minwidth"]?.ToString(), out double minwidth);
            double.TryParse(jOb["minheight"]?.ToString(), out double minheight);
            double.TryParse(jOb["left"].ToString(), out double left);
            double.TryParse(jOb["top"].ToString(), out double top);
            double.TryParse(jOb["width"].ToString(), out double width);
            double.TryParse(jOb["height"].ToString(), out double height);
            long.TryParse(jOb["parent"].ToString(), out long parenthwnd);
            var windowCreateArg = new WindowCreateArg()
            {
                Id = requestId,
                WinType = type,
                MinHeight = minheight,
                MinWidth = minwidth,
                Width = width,
                Height = height,
                Left = left,
                Top = top,
                ParentHwnd = parenthwnd
            };

            HandleCreateWindow?.Invoke(windowCreateArg);
        }

        /// <summary>
        /// The request is dropped silently if hwnd is not an integer; the position values fall back
        /// to 0 when they don't parse, and flag is passed on as text.
        /// </summary>
        private void HandleReqWindowUpdate(JObject jOb)
        {
            string requestId = jOb["id"].ToString();
            if (!long.TryParse(jOb["hwnd"].ToString(), out long winfwnd))
            {
                return;
            }

            double.TryParse(jOb["left"].ToString(), out double left);
            double.TryParse(jOb["top"].ToString(), out double top);
            double.TryParse(jOb["width"].ToString(), out double width);
            double.TryParse(jOb["height"].ToString(), out double height);
            string flag = jOb["flag"].ToString();
            var windowUpdateArg = new WindowUpdateArg()
            {
                Id = requestId,
                Flag = flag,
                WinHwnd = winfwnd,
                Width = width,
                Height = height,
                Left = left,
                Top = top
            };

            HandleWindowUpdate?.Invoke(windowUpdateArg);
        }

        /// <summary>
        /// The peer's "setcode" becomes a Security built from Market.Parse of the market text and
        /// the raw code, then is handed to LinkCode subscribers.
        /// </summary>
        private void HandleReqLinkCode(JObject jOb)
        { 
            string code = jOb["code"].ToString();
            Security security = new Security(Market.Parse(jOb["market"].ToString()), code);
            LinkCode?.Invoke(security);
        }
        
        /// <summary>
        /// Maps the peer's skin name to a theme id and returns early if it is already the current
        /// theme. Otherwise it clones that colour scheme, applies it to the application resources,
        /// and then raises the theme change so listeners see the new colours.
        /// </summary>
        private void HandleReqSetSkin(JObject jOb)
        {
            string skin = IntelliTradeHelper.GetThemeId(jOb["skin"].ToString());  //theme id
            if(ResourcesManager.Current.ThemeName == skin)
            {
                return;
            }

            var colorScheme = Theme.CloneColorScheme(skin);   //clone paths皮肤
            ResourcesManager.Current.ApplyColorScheme(Application.Current.Resources, colorScheme);
            Theme.RaiseThemeColorChanged();
        }
        
        /// <summary>
        /// The response is sent before Shutdown so the peer receives the acknowledgement; account
        /// is optional and is echoed back as null when absent.
        /// </summary>
        private void HandleReqExit(JObject jOb)
        {
            string requestId = jOb["id"].ToString();
            string account = jOb["account"]?.ToString();

            string message = "IntelliTradeFuturesApp exit successfully";
            
            string response = JsonHelper.SerializeObjectByModel(new
            {
                id = requestId,
                result = new
                {
                    account,
                    message
                }
            });

            // Must stay before Shutdown: after shutdown starts, the reply may never be sent.
            SendResponse(response);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs the single-window save command for each layout window before building the reply, so
        /// saving is attempted before the peer is told it succeeded.
        /// </summary>
        private void HandleReqSaveConfig(JObject jOb)
        {
            // 创建的可视化页面都保存下来，持久化
            LayoutWindowManager.AllWindows.ForEach(r =>
            {
                ConsoleCommands.MSSaveInSingleWindow.ExecuteCommand(null, r);
            });

            string requestId = jOb["id"].ToString();
            string account = jOb["account"]?.ToString();

            string message = "saveconfig successfully";

            string response = JsonHelper.SerializeObjectByModel(new
            {
                id = requestId,
                result = new
                {
                    account,
                    message
                }
            });

            SendResponse(response);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Replies waiting to be collected by WaitResponse, keyed by request id; written by AddRsp,
        /// and every access goes through _objLockWaitRsp.
        /// </summary>
        private readonly Dictionary<int, ResultInfo> _messageDict = new Dictionary<int, ResultInfo>();
        private readonly object _objLockWaitRsp = new object();



        /// <summary>
        /// Polls _messageDict on a pool thread up to 100 times with a 30 ms delay before each
        /// check, so it gives up after at least 3 seconds and returns error -2. A found entry is
        /// removed, so each reply is consumed once. A reply arriving after the timeout stays in the
        /// dictionary.
        /// </summary>
        private async Task<ResultInfo> WaitResponse(int requestID)
        {
            return await Task.Run(async () =>
            {
                for (int i = 0; i < 100; i++)
                {
                    // The delay comes before the first check, so even an immediate reply is seen
                    // only after about 30 ms.
                    await Task.Delay(30);
                    lock (_objLockWaitRsp)
                    {
                        if (_messageDict.ContainsKey(requestID))
                        {
                            var rsp = _messageDict[requestID];
                            _messageDict.Remove(requestID);
                            return rsp;
                        }
                    }
                }
                LogHelper.Trade.LogError($"wait intellitrade response timeout: {requestID}");
                return new ResultInfo(-2, "wait response timeout");
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores a reply for WaitResponse; a second reply with the same id overwrites the first,
        /// so the latest one wins.
        /// </summary>
        private void AddRsp(int requestID, int errorNo, string errorMsg, object value = null)
        {
            lock (_objLockWaitRsp)
            {
                var rsp = new ResultInfo(errorNo, errorMsg) { Data = value };
                if (!_messageDict.ContainsKey(requestID))
                {
                    _messageDict.Add(requestID, rsp);
                }
                else
                {
                    _messageDict[requestID] = rsp;
                }
            }
        }

        /// <summary>
        /// The action is recorded before the bus send, so a reply that arrives very quickly still
        /// finds its mapping in OnHandleResponse. Reusing an id overwrites its action.
        /// </summary>
        private void SendRequest(string request, int requestId, string actionType)
        {
            LogHelper.Quote.LogInfo($"SendRequest: {request}");
            lock (_dicRequestActionType)
            {
                _dicRequestActionType[requestId] = actionType;
            }
            _hBus.SendRequest(request, true);
        }
        private void SendResponse(string response)
        {
            LogHelper.Quote.LogInfo($"SendResponse: {response}");
            _hBus.SendResponse(response);
        }

        /// <summary>
        /// Finds a "password" or "pin" key in any letter case, followed by a colon with optional
        /// spaces and a quoted string value, and keeps the key through $1. Example: {"pin":"1234"}
        /// becomes {"pin":"***"}. Only quoted string values are replaced, and null or empty input
        /// is returned as is.
        /// </summary>
        private static string MaskSecrets(string message)
        {
            if (string.IsNullOrEmpty(message)) return message;
            return Regex.Replace(message, "(\"(?:password|pin)\"\\s*:\\s*)\"[^\"]*\"", "$1\"***\"", RegexOptions.IgnoreCase);
        }

        #endregion



        /// <summary>
        /// The bus is disposed whatever the disposing flag says; disposedValue makes a second call,
        /// from Dispose or the finalizer, do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                _hBus.Dispose();
                disposedValue = true;
            }
        }

        /// <summary>
        /// Finalizer path, reached only if Dispose was never called.
        /// </summary>
        ~IntelliTradeIPC()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
    }


}
