/*
 * A single shared service connects the application to the trade library reached through Blazer.
 * Initialize must run first. It stores the browser service and hands the library four callbacks:
 * one answers quotation requests through WorkerFactory, two create and dispose realtime
 * subscriptions kept in a locked pool, and one forwards notifications to the browser. Login,
 * auth-code and password-reset calls wrap a protobuf request in a CEFRequest, encode it as base64,
 * forward it through Blazer and decode the CEFResponse and GeneralReply. Most failures are
 * recorded in ErrorDetail and reported as false or null rather than thrown. RegisteTradeInfo
 * should run before Login, because Login builds its server list from the stored trade addresses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Base;
using Cef;
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace ZenveFen.NET.SDK
{
    public class BlazerService
    {
        /// <summary>
        /// Volatile so that the unlocked first check in Instance never sees a partly built object.
        /// </summary>
        private static volatile BlazerService _instance;

        private static object _locked = new object();

        private bool _isInitialized;

        private TradeAddress _tradeaddress;

        /// <summary>
        /// Created once in the constructor, so the same delegate instances stay referenced for as
        /// long as the singleton lives.
        /// </summary>
        private readonly Blazer.LibraryRequestToHost _libraryRequestToHost;

        private readonly Blazer.QuotationSubscriptionFunc _quotationSubscriptionFunc;

        private readonly Blazer.QuotationCancelSubscriptionFunc _quotationCancelSubscriptionFunc;

        private readonly Blazer.NotifyToCEFFunc _notifyToCEFFunc;

        public Language Language { get; set; }

        public TradeAddress TradeAddress => _tradeaddress;

        /// <summary>
        /// Holds only the most recent failure. Later calls overwrite it and LoginWidthVertify can
        /// clear it, so read it right after the call that failed.
        /// </summary>
        public ErrorDetail ErrorDetail { get; private set; }

        public Func<Weldalio.Core.Security, IEnumerable<int>, bool> FilterBlocks;

        private readonly List<QuotationFieldsDataSubscript> _subscriptsPool = new List<QuotationFieldsDataSubscript>();

        /// <summary>
        /// Login stores the base64 of the LoginReply under the key
        /// TransferDataType.Auth.ToString(), replacing any earlier entry.
        /// </summary>
        public Dictionary<string, string> TradeRecordData = new Dictionary<string, string>();

        /// <summary>
        /// 浏览器服务
        /// </summary>
        public IBrowserService BrowserService { get; private set; }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check stops two threads from each building one.
        /// </summary>
        public static BlazerService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locked)
                    {
                        if (_instance == null)
                        {
                            _instance = new BlazerService();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Binds the instance methods to the delegate fields that Initialize hands to the library.
        /// </summary>
        private BlazerService()
        {
            _libraryRequestToHost = RequestCallBack;
            _quotationSubscriptionFunc = Subscript;
            _quotationCancelSubscriptionFunc = UnSubscript;
            _notifyToCEFFunc = NotifyCef;
        }

        /// <summary>
        /// The browser service and its close handler are replaced on every call, but the library is
        /// set up only once. It returns false only when the library file is missing from the
        /// application base directory; _isInitialized then stays false, so a later call tries
        /// again.
        /// </summary>
        public bool Initialize(IBrowserService browserService)
        {
            BrowserService = browserService;
            // Assignment rather than +=, so a handler set earlier is replaced.
            BrowserService.BrowserClosed = BrowserClosedHandle;

            if (!_isInitialized)
            {
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BlazerApi.BlazerLibraryPath)))
                {
                    SetErrorDetail(-1, "未找到交易插件", "blazer_library.dll 未找到");
                    return false;
                }

                var _blazerInitArgs = new BlazerInitArgs()
                {
                    IsDebug = false,
                    LibraryRequestToHost = _libraryRequestToHost,
                    QuotationSubscriptionFunc = _quotationSubscriptionFunc,
                    QuotationCancelSubscriptionFunc = _quotationCancelSubscriptionFunc,
                    NotifyToCEFFunc = _notifyToCEFFunc
                };
                Blazer.Instance.Initialize(_blazerInitArgs);
                _isInitialized = true;
            }

            return true;
        }

        /// <summary>
        /// Null or empty input stores an empty server list and still returns true. Invalid JSON
        /// returns false, sets ErrorDetail and keeps the previous addresses. The JSON text null
        /// stores null, and ParseTradeAddresses then yields no servers.
        /// </summary>
        public bool RegisteTradeInfo(string tradeInfo)
        {
            if (string.IsNullOrEmpty(tradeInfo))
            {
                _tradeaddress = new TradeAddress();
                _tradeaddress.TradeAddresses = new List<TradeAddressItem>();
                Logger.Error("通行证解析交易地址为null", true);
                return true;
            }

            try
            {
                _tradeaddress = JsonSerializer.Deserialize<TradeAddress>(tradeInfo);
                return true;
            }
            catch (Exception ex)
            {
                SetErrorDetail(-1, "获取交易地址错误", "通行证解析错误");
                Logger.Error("通行证解析交易地址错误: " + ex, true);
                return false;
            }
        }

        public void OpenTrade()
        {
            BrowserService.OpenTrade();
        }

        /// <summary>
        /// Returns true when the login reply is non-null and needs no dynamic code. When a dynamic
        /// code is needed, the result is false, ErrorDetail is cleared and the verify window opens.
        /// That window's submit callback calls AuthCode and its resend callback calls SendAuthCode,
        /// both with the same reply.
        /// </summary>
        public async Task<bool> LoginWidthVertify(string account, string password, ServerPermission serverPermission)
        {
            bool loginRet = false;
            LoginReply loginReply = await Login(account, password, serverPermission, AccountType.ClientId, AuthType.AuthCode, string.Empty);
            if (loginReply != null)
            {
                loginRet = true;
            }

            if (loginReply != null && loginReply.IsNeedDymanicVerificationCode)
            {
                loginRet = false;
                ErrorDetail = null;
                BrowserService.OpenVerifyWindow(loginReply.VerificationTipMessage, async (smsCode) => {
                    loginRet = await AuthCode(account, smsCode, loginReply);
                }, async () => {
                    loginRet = await SendAuthCode(account, loginReply);
                });
            }
            return loginRet;
        }

        /// <summary>
        /// Wraps the core Login. Any exception it throws, such as a FormatException from decoding
        /// an error message, is logged and reported as a cancelled login.
        /// </summary>
        public async Task<bool> Login(string account, string password, ServerPermission serverPermission, AuthType authType = AuthType.AuthCode, string authCode = "")
        {
            try
            {
                var loginReply = await Login(account, password, serverPermission, AccountType.ClientId, authType, authCode);
                if (loginReply == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("交易登录异常：" + ex.Message, true);
                SetErrorDetail(-1, "交易登录异常", "交易登录被取消");
                return false;
            }
        }

        /// <summary>
        /// Returns the LoginReply on success and null on failure, with ErrorDetail set on every
        /// failure path. Exceptions from decoding the response are not caught here.
        /// </summary>
        public async Task<LoginReply> Login(string account, string password, ServerPermission serverPermission,
            AccountType accountType, AuthType authType, string authCode)
        {
            LoginReply loginReply = null;
            var servers = ParseTradeAddresses();
            var arg = new LoginRequest();
            arg.Servers.AddRange(servers);
            arg.Account = account;
            arg.Password = password;
            arg.LoginPermission = serverPermission;
            arg.AccountType = accountType;
            arg.AuthType = authType;
            arg.AuthCode = authCode;
            arg.Language = Language;
            // The LoginRequest bytes go inside a CEFRequest addressed by URI, and the whole
            // message is base64-encoded because the forward call takes a string.
            string cefRequestData = new CEFRequest()
            {
                Uri = "/Base.Authorization/Login",
                RequestData = arg.ToByteString(),
            }.ToByteString().ToBase64();

            // Only whether an auth code was supplied is logged; the code is masked and the
            // password is never logged.
            Logger.Info(string.Format("BlazerTrade login information: Account:{0}, LoginPermission:{1}, AccountType:{2}, AuthType:{3}, AuthCode:{4}",
                     account, serverPermission, accountType, authType, string.IsNullOrEmpty(authCode) ? string.Empty : "******"), true);


            string base64Str = null;
            try
            {
                // A failed forward carries a base64-encoded ErrorDetail in the exception message.
                // If that message is not valid base64, FromBase64String throws out of this method.
                base64Str = await Blazer.Instance.ForwardCEFRequestAsync(cefRequestData);
            }
            catch (Exception ex)
            {
                Logger.Error("交易登录错误: " + ex, true);
                var errorByte = Convert.FromBase64String(ex.Message.ToString());
                var errorDetail = ErrorDetail.Parser.ParseFrom(errorByte);
                SetErrorDetail(errorDetail);
                return loginReply;
            }
            byte[] retCefByte = Convert.FromBase64String(base64Str);
            var cefResponsed = CEFResponse.Parser.ParseFrom(retCefByte);
            var generalReply = GeneralReply.Parser.ParseFrom(cefResponsed.ResponseData);

            // Error parses an ErrorDetail from ReplyData and Cancel sets a fixed error; both
            // return null. Ok, and any other result value, is parsed as a LoginReply.
            switch (generalReply.Result)
            {
                case OperationResult.Error:
                    {
                        ErrorDetail errorDetail = ErrorDetail.Parser.ParseFrom(generalReply.ReplyData);
                        SetErrorDetail(errorDetail);
                    }
                    break;
                case OperationResult.Cancel:
                    {
                        Logger.Error("交易登录错误: 被取消", true);
                        SetErrorDetail(-1, "交易登录被取消", "交易登录被取消");
                    }
                    break;
                case OperationResult.Ok:
                default:
                    {
                        loginReply = LoginReply.Parser.ParseFrom(generalReply.ReplyData);
                        TradeRecordData[TransferDataType.Auth.ToString()] =
                            loginReply.ToByteString().ToBase64();
                    }
                    break;
            }
            return loginReply;
        }

        /// <summary>
        /// objParam's ToString() is forwarded unchanged, so the caller must pass an already encoded
        /// request string. The raw base64 response is returned.
        /// </summary>
        public async Task<string> CEFRequestAsync(object objParam, int timeout = 0)
        {
            string retStr = objParam.ToString();
            return await Blazer.Instance.ForwardCEFRequestAsync(retStr);
        }

        /// <summary>
        /// Sends an empty request authorised with the login reply's token. The response content is
        /// ignored, so it returns true whenever the forward call does not throw.
        /// </summary>
        public async Task<bool> SendAuthCode(string account, LoginReply loginReply)
        {
            var authCodeReply = new SendAuthCodeRequest();
            string cefRequestStr = new CEFRequest()
            {
                Token = "Bearer " + loginReply.Token,
                Uri = "/Base.Authorization/SendAuthCode",
                RequestData = authCodeReply.ToByteString()
            }.ToByteString().ToBase64();
            try
            {
                await Blazer.Instance.ForwardCEFRequestAsync(cefRequestStr);
            }
            catch (Exception ex)
            {
                var errorByte = Convert.FromBase64String(ex.Message.ToString());
                var errorDetail = ErrorDetail.Parser.ParseFrom(errorByte);
                SetErrorDetail(errorDetail);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Submits the SMS code for the account with the login reply's token. It succeeds whenever
        /// the forward call does not throw; the returned string is not examined.
        /// </summary>
        public async Task<bool> AuthCode(string account, string smsCode, LoginReply loginReply)
        {
            var authCodeRequest = new AuthCodeRequest()
            {
                CodeType = AuthCodeType.Login,
                Code = smsCode,
                Account = account
            };

            string cefRequestStr = new CEFRequest()
            {
                Token = "Bearer " + loginReply.Token,
                Uri = "/Base.Authorization/AuthCode",
                RequestData = authCodeRequest.ToByteString()
            }.ToByteString().ToBase64();

            try
            {
                var str = await Blazer.Instance.ForwardCEFRequestAsync(cefRequestStr);
            }
            catch (Exception ex)
            {
                var errorByte = Convert.FromBase64String(ex.Message.ToString());
                var errorDetail = ErrorDetail.Parser.ParseFrom(errorByte);
                SetErrorDetail(errorDetail);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Groups addresses by their exact Permission string into one FunctionalServer each.
        /// Example: A with "Trade,Query", B with "Trade,Query" and C with "Quote" give two servers:
        /// the first has both tags (if they are valid names) and endpoints A and B, the second has
        /// C.
        /// </summary>
        public List<FunctionalServer> ParseTradeAddresses()
        {
            List<FunctionalServer> functionalServers = new List<FunctionalServer>();
            var results = _tradeaddress?.TradeAddresses?.GroupBy(item => item.Permission);
            if (results == null)
            {
                return functionalServers;
            }

            foreach (var g in results)
            {
                FunctionalServer functionalServer = new FunctionalServer();
                // A null Permission forms its own group, whose server gets endpoints but no tags.
                if (g.Key != null)
                {
                    string[] tags = g.Key.Split(',');
                    foreach (var tag in tags)
                    {
                        ServerPermission serverPermission;
                        // Names that fail to parse are dropped silently. Enum.TryParse also
                        // accepts numeric strings such as "1" as enum values.
                        if (Enum.TryParse<ServerPermission>(tag, out serverPermission))
                        {
                            functionalServer.Tag.Add(serverPermission);
                        }
                    }
                }

                foreach (var item in g)
                {
                    var serverEndPoint = new ServerEndpoint();
                    serverEndPoint.Name = item.Name ?? string.Empty;
                    serverEndPoint.Host = item.Address ?? string.Empty;
                    int port;
                    // A port that is not an integer leaves Port at its default while the endpoint
                    // is still added.
                    if (Int32.TryParse(item.Port, out port))
                    {
                        serverEndPoint.Port = port;
                    }
                    functionalServer.Endpoints.Add(serverEndPoint);
                    Logger.Info("交易地址: "+ item.Address + ":"+item.Port, true);
                }

                functionalServers.Add(functionalServer);
            }
            return functionalServers;
        }

        /// <summary>
        /// Returns the decoded GeneralReply without looking at its result, so the caller must check
        /// it. It returns null only when the forward call fails.
        /// </summary>
        public async Task<GeneralReply> ResetPassword(string account, string certificate, string email, string phone)
        {
            var request = new ResetPasswordRequest();
            request.LoginArgs = new LoginRequest();
            request.LoginArgs.Account = account;
            request.IdNumber = certificate;
            request.Email = email;
            request.Phonenumber = phone;
            string cefRequestStr = new CEFRequest()
            {
                Uri = "/Base.Authorization/ResetPassword",
                RequestData = request.ToByteString()
            }.ToByteString().ToBase64();
            string base64Str = null;
            try
            {
                base64Str = await Blazer.Instance.ForwardCEFRequestAsync(cefRequestStr);
            }
            catch (Exception ex)
            {
                var errorByte = Convert.FromBase64String(ex.Message.ToString());
                var errorDetail = ErrorDetail.Parser.ParseFrom(errorByte);
                SetErrorDetail(errorDetail);
                Logger.Error("交易重置密码错误：" + errorDetail.ErrorDetail_, true);
                return null;
            }

            var retCefByte = Convert.FromBase64String(base64Str);
            var cefResponsed = CEFResponse.Parser.ParseFrom(retCefByte);
            var generalReply = GeneralReply.Parser.ParseFrom(cefResponsed.ResponseData);

            return generalReply;
        }

        /// <summary>
        /// Serves quotation queries from the library. The listed request types go to WorkerFactory;
        /// any other type gets a response whose only content is an error message. The serialized
        /// response is always passed to retCallback.
        /// </summary>
        private async void RequestCallBack(byte[] buffer, Blazer.LibraryRequestToHostCallback retCallback)
        {
            var request = Quotation.QuotationRequest.Parser.ParseFrom(buffer);
            Quotation.QuotationResponse response = null;
            switch (request.RequestType)
            {
                case Quotation.RequestType.RealTime:
                case Quotation.RequestType.KeyboardElf:
                case Quotation.RequestType.FuzzySecurities:
                case Quotation.RequestType.MarketInfo:
                case Quotation.RequestType.KlineData:
                case Quotation.RequestType.TrendTimeLine:
                case Quotation.RequestType.TrendData:
                case Quotation.RequestType.FilterSecurities:
                    response = await WorkerFactory.Instance.Execute(request.RequestType, request.RequestData);
                    break;
                default:
                    response = new Quotation.QuotationResponse() { ErrorMessage = "RequestType Error" };
                    break;
            }
            // CalculateSize gives the exact encoded length, so WriteTo fills the buffer
            // completely.
            var bytes = new byte[response.CalculateSize()];
            using (var output = new Google.Protobuf.CodedOutputStream(bytes))
            {
                response.WriteTo(output);
            }
            retCallback(bytes);
        }

        /// <summary>
        /// Only RealTime requests with at least one security and one field produce a subscription;
        /// anything else returns null.
        /// </summary>
        private QuotationSubscription Subscript(byte[] buffer)
        {
            var request = Quotation.QuotationRequest.Parser.ParseFrom(buffer);
            if (request.RequestType.Equals(Quotation.RequestType.RealTime))
            {
                if (!ParseByteString.ParseRealtimeRequest(request.RequestData, out var securities, out var fields))
                {
                    return null;
                }

                var subscription = new QuotationFieldsDataSubscript(securities, fields);
                lock (_subscriptsPool)
                {
                    // Pooled so that UnSubscript and BrowserClosedHandle can find the subscription
                    // and dispose it later.
                    _subscriptsPool.Add(subscription);
                }
                return subscription;
            }
            return null;
        }

        /// <summary>
        /// Subscriptions of another type, or ones already taken out of the pool, for example by
        /// BrowserClosedHandle, are ignored.
        /// </summary>
        private void UnSubscript(IQuotationSubscription subscription)
        {
            QuotationFieldsDataSubscript subscript = subscription as QuotationFieldsDataSubscript;
            // The pool is checked under the lock, so two calls cannot dispose the same
            // subscription twice.
            if (subscript != null)
            {
                lock (_subscriptsPool)
                {
                    if (_subscriptsPool.Contains(subscript))
                    {
                        subscript.Dispose();
                        _subscriptsPool.Remove(subscript);
                    }
                }
            }
        }

        /// <summary>
        /// Relies on Initialize having set BrowserService.
        /// </summary>
        private void NotifyCef(string buffer)
        {
            BrowserService.NotifyCEF(buffer);
        }


        private void SetErrorDetail(ErrorDetail errorDetail)
        {
            ErrorDetail = errorDetail;
        }

        /// <summary>
        /// Callers in this class pass -1 as the code, along with a short message and a detail text.
        /// </summary>
        private void SetErrorDetail(int code, string message, string detail)
        {
            ErrorDetail errorDetail = new ErrorDetail()
            {
                ErrorCode = code,
                ErrorMessage = message,
                ErrorDetail_ = detail
            };

            SetErrorDetail(errorDetail);
        }
        
        /// <summary>
        /// Disposes every live subscription and empties the pool, so later UnSubscript calls for
        /// them do nothing.
        /// </summary>
        private void BrowserClosedHandle()
        {
           lock (_subscriptsPool) 
           {
               foreach (var subscript in _subscriptsPool)
               {
                   subscript.Dispose();
               }
               _subscriptsPool.Clear();
           }
        }
    }
}
