/*
 * Wraps a native simulated-trading library, reached through SimTradeImport, as an ITradeAdapter.
 * Each outgoing request gets a new number from an interlocked counter. The native side answers
 * through the OnRsp callback, which turns the JSON payloads into model objects and posts them into
 * a shared ResponseWaitFor under the same request number. The calling thread blocks on that wait
 * with a timeout. Init must run first: it registers the callbacks, starts the connection, and then
 * waits until OnFrontConnected has finished the two-step login and posted the result under a
 * reserved key. Later calls depend on the investor key, the isCTP mode and the disconnection flag
 * that this login and the connection callbacks set.
 */
using Flight.Base;
using Flight.TradeCore.Ctp;
using Flight.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// Every public query or order method returns code 1 at once while _isDisConnected is set.
    /// Otherwise it sends one native request and waits for the matching OnRsp completion.
    /// Contracts, margins, commissions and bank names are cached after their first successful load.
    /// </summary>
    public class SimTradeAdapter2 : ITradeAdapter, IDisposable
    {
        //请求编号
        private int _requestID;
        //释放资源
        private bool _disposed;
        //唯一编号
        private ulong _investorKey;
        //连接、断线等回调函数
        SimTradeAdapter2.FrontConnectedDel frontConnected;
        /// <summary>
        /// The three delegates are handed to native code by SubRspMethod. Holding them in instance
        /// fields keeps them reachable for the garbage collector while the library can still call
        /// them.
        /// </summary>
        SimTradeAdapter2.FrontDisConnectedDel frontDisConnected;
        SimTradeAdapter2.RspDel onRsp;

        /// <summary>
        /// Set by Login from the length of the broker account. It decides whether settlement calls
        /// reach the server, whether position prices are divided down in GetPositionInfo, and
        /// whether commission symbols are rewritten.
        /// </summary>
        private bool isCTP;
        //是否曾登录成功
        private bool _hasLoginSuccess;
        //是否已断开连接
        private bool _isDisConnected;

        #region ITradeAdapter
        //连接地址
        public TradeAdapterCfg AdapterCfg { get; set; }
        /// <summary>
        /// API连接成功
        /// </summary>
        public event Action<string> OnConnected;
        /// <summary>
        /// API连接断开
        /// </summary>
        public event Action<string> OnDisConnected;
        /// <summary>
        /// 委托变更
        /// </summary>
        public event Action<OrderInfo> OnOrderChanged;
        /// <summary>
        /// 成交变更
        /// </summary>
        public event Action<TradeInfo> OnTradeChanged;
        /// <summary>
        /// 发生错误，TradeErrorType表示错误类型，如果为InvalidAccount，需要重新登录
        /// </summary>
        public event Action<TradeErrorType, string> OnError;
        /// <summary>
        /// 是否初始化完成合约列表和交易规则，true表示完成，false表示失败
        /// </summary>
        public event Action<bool> HasInited;
        /// <summary>
        /// 银转期、期转银完成后触发
        /// </summary>
        public event Action OnBankBrokerChanged;

        public event Action<TradeMsg> Notify;
        #endregion

        /// <summary>
        /// EXE启动时调用，做一些基础的初始化动作
        /// </summary>
        public ResultInfo Init()
        {
            // Both checks run before any native call, so a missing address or account never
            // creates the API.
            if (AdapterCfg == null || string.IsNullOrWhiteSpace(AdapterCfg.Address))
            {
                return new ResultInfo(-1, "交易地址为空");
            }

            if (string.IsNullOrWhiteSpace(AdapterCfg.BrokerAccount))
            {
                return new ResultInfo(-1, "交易账号为空");
            }

            // Cleared before connecting so that a failed first login is returned to the caller
            // instead of also raising OnError from the reconnect branch in OnFrontConnected.
            _hasLoginSuccess = false;
            //创建Api
            SimTradeImport.CreateApi_C("", AdapterCfg.IsInnerUser);
            //设置软件许可密钥
            SimTradeImport.SetSoftwareLicense_C("SOFTWARE_LICENSE_KEY_PLACEHOLDER");
            //设置管理前置心跳参数
            SimTradeImport.SetHeartBeatInterval_C(5);
            //连接管理服务器的前置服务
            SimTradeImport.RegisterFront_C(AdapterCfg.Address);
            //连接成功通知
            frontConnected = OnFrontConnected;
            //关闭连接通知
            frontDisConnected = OnFrontDisConnected;
            //响应回调
            onRsp = OnRsp;
            //订阅响应回调并启用订阅
            SimTradeImport.SubRspMethod(frontConnected, 1);
            // The numbers 1, 2 and 3 choose which callback slot each delegate fills; they match
            // the connected, disconnected and response roles.
            SimTradeImport.SubRspMethod(frontDisConnected, 2);
            SimTradeImport.SubRspMethod(onRsp, 3);
            //连接前置机、登录和更新
            SimTradeImport.Init_C();

            // Init_C only starts the connection. The login outcome arrives when OnFrontConnected
            // posts under _reqLoginID. The wait allows up to 10 seconds, which covers the two
            // 5-second waits inside Login.
            ResultInfo resultInfo = _waitFor.WaitFor<object>(_reqLoginID.ToString(), 10000);
            
            // An ErrorNo of -2 from the wait is reported as a connection and login timeout that
            // asks the user to pick another route.
            if (resultInfo.ErrorNo == -2)
            {
                return new ResultInfo(-1, "连接登录超时,请选择其他线路");
            }
            // These three server codes are turned into result code 2. The existing note says the
            // caller then shows the login window again. Every other error becomes -1 with the
            // server's message.
            if (resultInfo.ErrorNo == 131 || resultInfo.ErrorNo == 140 || resultInfo.ErrorNo == 141)
            {
                return new ResultInfo(2, resultInfo.ErrorMsg);          //密码错误弹出登录窗体
            }
            else if (resultInfo.IsError)
            {
                return new ResultInfo(-1, resultInfo.ErrorMsg);
            }

            // From here on, a failed login after a reconnect is raised through OnError.
            // ProfitAlgorithm is then filled from QryBrokerTradingParams, which always gives
            // AllIncome. The contract list loads on a pool thread, and HasInited reports whether
            // that load returned ErrorNo 0.
            _hasLoginSuccess = true;

            //获取盈亏计算方式
            AdapterCfg.ProfitAlgorithm = QryBrokerTradingParams().Data.ProfitAlgorithm;

            //异步初始化数据
            Task.Run(() =>
            {
                //同步合约信息
                var resultContract = GetContractInfo(new GetContractArg
                {
                    ProductClass = ProductClass.Futures
                });

                //通知登录结果
                HasInited?.Invoke(resultContract.ErrorNo == 0);
            });

            // This returns before the background contract load finishes, so callers must wait for
            // HasInited before they rely on the contract cache.
            return new ResultInfo(0, "登录成功");
        }

        /// <summary>
        /// 前置连接成功回调，当客户端与交易托管系统建立起通信连接时，回报此方法
        /// </summary>
        private void OnFrontConnected()
        {
            // Clearing the flag re-enables every request method after a reconnect.
            _isDisConnected = false;
            LogInfo($"simtrade connected...{AdapterCfg.Address} {AdapterCfg.BrokerAccount}");

            // Login blocks on responses that come back through OnRsp, up to two 5-second waits.
            // Running it on its own thread keeps the native callback from being held for that
            // time.
            new Thread(() =>
            {
                //认证+登录
                ResultInfo resultInfo = Login();
                // A failure only raises OnError when an earlier login has succeeded, so this
                // branch runs only on reconnects and not during Init.
                if (resultInfo.IsError && _hasLoginSuccess)
                {
                    Logger.LogError("SDK断线重连后登录失败");
                    OnError?.Invoke(TradeErrorType.InvalidAccount, "交易断线重连后登录失败，请重新登录交易");
                }
                // OnConnected is raised whether or not the login succeeded. Listeners learn of a
                // failed reconnect only through OnError.
                OnConnected?.Invoke(AdapterCfg.Address);

                // This posts the login outcome under the reserved key that Init waits on. ErrorNo
                // and ErrorMsg come straight from Login.
                _waitFor.AddWhole<object>(_reqLoginID.ToString(), resultInfo.ErrorNo, resultInfo.ErrorMsg, null);
            })
            {
                Priority = ThreadPriority.Highest
            }.Start();
        }

        /// <summary>
        /// 网络连接中断回调，当客户端与交易托管系统通信连接断开时，回报此方法
        /// </summary>
        private void OnFrontDisConnected(int reason,string msg)
        {
            // While set, every query, order and transfer method returns code 1 without calling the
            // native library.
            _isDisConnected = true;
            LogInfo($"simtrade disconnected...{AdapterCfg.Address} {AdapterCfg.BrokerAccount} {reason} {msg}");
            // This one reason code is reported as an authentication error through OnError and
            // returns early, so OnDisConnected is not raised for it.
            if (reason == 5004)
            {
                OnError?.Invoke(TradeErrorType.InvalidAccount, "交易认证错误，请重新登录交易");
                return;
            }
            OnDisConnected?.Invoke(AdapterCfg.Address);
        }

        //响应回调
        private void OnRsp(int funcID,int code, string msg,string result, int requestID,bool isLast)
        {
            // A nonzero code finishes the request at once with no data. Code 9999 is turned into
            // success with an empty result. List callers that treat null Data as an error, such as
            // GetContractInfo, still report that as a failure with ErrorNo 0.
            if (code != 0)
            {
                if (code == 9999)
                {
                    _waitFor.AddWhole<object>(requestID.ToString(), 0, "查询返回无内容", null);
                    return;
                }
                _waitFor.AddWhole<object>(requestID.ToString(), code, msg, null);
                if(InnerUser.IsInner()) Logger.LogError($"模拟交易回报错误，错误码：{code}，错误信息：{msg}，回报类型：{funcID}，请求ID：{requestID}");

                return;
            }
            try
            {
                //无内容响应，直接返回成功
                if (funcID == 36 || funcID == 37 || funcID == 38 || funcID == 39)
                {
                    _waitFor.AddWhole<string>(requestID.ToString(), 0, "ok", null);
                    return;
                }
                // An empty payload for any other function posts nothing, so no completion is added
                // for that request here.
                if (string.IsNullOrWhiteSpace(result))
                {
                    return;
                }

                // This is the authentication answer that Login waits for as a string. Only code 0
                // reaches this branch, so it always posts success.
                if (funcID == 3)
                {
                    _waitFor.AddWhole<string>(requestID.ToString(), code, msg, null);
                }
                else if (funcID == 4)
                {
                    // The account-login status sits inside a nested "login" object. Its own "code"
                    // and Base64-decoded "message" become the result. The investor key is posted
                    // as a string, which Login parses into _investorKey.
                    JToken jToken = JObject.Parse(result)["login"];
                    int errorNo;
                    int.TryParse(jToken["code"].ToString(), out errorNo);
                    string errorMsg = jToken["message"].ToString().DecodeBase64();
                    string investor_key = jToken["investor_key"].ToString();
                    // The trading day from the login reply sets _exchangeTime.
                    // GetFourNumberFuturesSymbol uses it to widen short contract codes, and it
                    // keeps the DateTime.Now default if the parse fails.
                    if (DateTime.TryParseExact(jToken["trading_day"].ToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt))
                    {
                        //所有交易通道都使用交易所时间
                        _exchangeTime = dt;
                    }

                    _waitFor.AddWhole(requestID.ToString(), errorNo, errorMsg, investor_key);
                    if (code != 0 && Util.InnerUser.IsInner()) Logger.LogError($"模拟交易LoginAccount回报错误，错误码：{code}，错误信息：{msg}");

                }
                else if (funcID == 5)
                {
                    // This is a push about the account being logged out. It does not complete any
                    // pending request. It logs the decoded details for inner users and raises
                    // OnError with InvalidAccount.
                    Dictionary<string, string> loginResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    ulong.TryParse(loginResult["investor_key"], out var investor_key);
                    var investor_id = loginResult["investor_id"];
                    string code_message = loginResult["message"].DecodeBase64();
                    if (Util.InnerUser.IsInner()) Logger.LogError($"SDK资金账户被踢出，investor_key：{investor_key}，investor_id:{investor_id}，信息：{code_message}");
                    OnError?.Invoke(TradeErrorType.InvalidAccount, "交易账号被登出，请重新登录交易");

                }
                else if (funcID == 27)
                {
                    // Contract rows arrive one per callback. AddWaitFor gathers them under the
                    // request number until isLast, and GetContractInfo then receives them as one
                    // list.
                    var instrument = SimTradeConvert.GetContractInfo(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    AddWaitFor(instrument, requestID, isLast);
                }
                else if (funcID == 20)
                {
                    // The asset query answers with a single object, so it is posted whole and not
                    // gathered step by step.
                    var asset = SimTradeConvert.GetAssetInfo(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    _waitFor.AddWhole(requestID.ToString(), 0, "OK", asset);
                }
                else if (funcID == 21)
                {
                    var order = SimTradeConvert.GetOrderInfo(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    AddWaitFor(order, requestID, isLast);
                }
                else if (funcID == 23)
                {
                    var position = SimTradeConvert.GetPosition(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    // Rows with a zero or negative position are dropped. Null is still passed so
                    // that a dropped last row still completes the list. Because of this filter,
                    // GetPositionInfo never divides by a zero position.
                    if (position.Position > 0)
                    {  
                        AddWaitFor(position, requestID, isLast);
                    }
                    else
                    {
                        AddWaitFor<PositionInfo>(null, requestID, isLast);
                    }
                }
                else if (funcID == 22)
                {
                    var trade = SimTradeConvert.GetTradeInfo(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    AddWaitFor(trade, requestID, isLast);
                }
                else if (funcID == 25)
                {
                    var json = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // When the row has no exchange, the exchange of the matching cached contract
                    // is filled in first. The lookup key comes from GetSymbol, and _contractDict
                    // is locked because the contract load may write to it at the same time.
                    if (string.IsNullOrEmpty(json["exchange_id"]))
                    {
                        var fourSymbol = json["instrument_id"].GetSymbol(Exchange_F.FableOther);
                        lock (_contractDict)
                        {
                            if(_contractDict.TryGetValue(fourSymbol, out var contractInfo))
                            {
                                json["exchange_id"] = contractInfo.Exchange.ToString();
                            }
                        }
                    }

                    var commision = json.GetContractCommision();
                    AddWaitFor(commision, requestID, isLast);

                }
                else if (funcID == 30)
                {
                    var transfer = SimTradeConvert.GetTransfer(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    AddWaitFor(transfer, requestID, isLast);
                }
                else if (funcID == 31)
                {
                    // The bank balance is posted as a double, with 0 if the field does not parse.
                    // OnBankBrokerChanged is also raised here.
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    double amount = j["bank_fetch_amount"].ToDouble(0d);
                    _waitFor.AddWhole<double>(requestID.ToString(), 0, "ok", amount);
                    OnBankBrokerChanged?.Invoke();

                }
                else if (funcID == 28)
                {
                    // Function IDs 28 and 29 both give ContractBank rows. ReqQryAccountregister
                    // and ReqQryContractBank each wait for a List<ContractBank> under their own
                    // request number.
                    var bank = SimTradeConvert.GetContractBank(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    AddWaitFor(bank, requestID, isLast);
                }
                else if (funcID == 29)
                {
                    var bank = SimTradeConvert.GetContractBank(JsonConvert.DeserializeObject<Dictionary<string, string>>(result));
                    AddWaitFor(bank, requestID, isLast);
                }
                else if (funcID == 32)
                {
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // The transfer outcome is carried in the payload. A nonzero error_id becomes
                    // the ErrorNo that ReqBankToBroker or ReqBrokerToBank receives, with the
                    // decoded error_msg.
                    int error_id = j["error_id"].ToInt();
                    string error_msg = j["error_msg"].DecodeBase64();
                    _waitFor.AddWhole<object>(requestID.ToString(), error_id, error_msg, null);
                    
                }
                else if (funcID == 33)
                {
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    int error_id = j["error_id"].ToInt();
                    string error_msg = j["error_msg"].DecodeBase64();
                    _waitFor.AddWhole<object>(requestID.ToString(), error_id, error_msg, null);
                }
                else if (funcID == 41)
                {
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // The result is -1 when both confirm_date and confirm_time are empty, and 0
                    // when either one is present. For example, a date with an empty time still
                    // gives 0.
                    int tradingDay = -1;
                    var confirmDate = j["confirm_date"];
                    var confirmTime = j["confirm_time"];
                    if (!string.IsNullOrEmpty(confirmDate) || !string.IsNullOrEmpty(confirmTime))
                    {
                        tradingDay = 0;
                    }
                    _waitFor.AddWhole(requestID.ToString(), 0, "ok", tradingDay);
                }
                else if (funcID == 40)
                {
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // Each row's content is Base64-decoded and added as one string step. The
                    // pieces then come back to the waiter as a List<string>.
                    var notice = j["content"].DecodeBase64();
                    AddWaitFor(notice, requestID, isLast);
                }
                else if (funcID == 34)
                {
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // Order pushes have no waiting caller. A non-empty message marks the order as
                    // Error and stores the raw, undecoded message as its note.
                    OrderInfo order = SimTradeConvert.GetOrderInfo(j);
                    if (!string.IsNullOrEmpty(j["message"]))
                    {
                        order.Status = OrderStatus.Error;
                        order.Note = j["message"];
                    }

                    if (AdapterCfg.IsInnerUser)
                    {
                        Logger.LogInfo($"模拟交易委托回报Symbol：{order.Symbol}，Price：{order.Price}，Quantity：{order.Quantity}，Filled：{order.Filled}，Offset：{order.Offset}，OrderID：{order.OrderID}，OrderSide：{order.OrderSide}，OrderTime：{order.OrderTime}，OrderType：{order.OrderType}，Status：{order.Status}");
                    }

                    // Every order update is forwarded, so listeners see live, final and error
                    // states.
                    if (OnOrderChanged != null)
                    {
                        OnOrderChanged(order);
                    }
                }
                else if (funcID == 35)
                {
                    var j = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // Trade pushes are converted and passed to OnTradeChanged. They never complete
                    // a pending request.
                    TradeInfo trade = SimTradeConvert.GetTradeInfo(j);
                    if (AdapterCfg.IsInnerUser)
                    {
                        Logger.LogInfo($"模拟交易成交回报ExecutionID：{trade.ExecutionID}，OrderID：{trade.OrderID}，Exchange：{trade.Exchange}，Symbol：{trade.Symbol}，Volume：{trade.Volume}，Price：{trade.Price}，ExecutionTime：{trade.ExecutionTime}，OrderSide：{trade.OrderSide}，Offset：{trade.Offset}");
                    }

                    if (OnTradeChanged != null)
                    {
                        OnTradeChanged(trade);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures, such as a missing dictionary key or bad JSON, are logged and
                // swallowed so no exception goes back into the native caller. Nothing is posted
                // for that request in that case.
                LogError(ex.ToString());
            }
        }

        /// <summary>
        /// This collects streamed rows for list queries. Null rows are skipped, but isLast still
        /// completes the collection under element type T, so a waiter for List&lt;T&gt; under the
        /// same key receives what was gathered.
        /// </summary>
        private void AddWaitFor<T>(T obj, int requestID, bool isLast) where T : class
        {
            if (obj != null)
            {
                _waitFor.StepAdd(requestID.ToString(), obj);
            }
            if (isLast)
            {
                _waitFor.ComplateStepAdd<T>(requestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Left empty: connecting and logging in happen inside Init and the OnFrontConnected
        /// callback.
        /// </summary>
        public void Connect()
        {
        }

        /// <summary>
        /// 登录交易
        /// </summary>
        private ResultInfo Login()
        {
            // Authentication comes first. A nonzero return from Login_C means the request was
            // never sent, and the caller gets -1 without waiting.
            int requestID = Interlocked.Increment(ref _requestID);
            //连接认证
            if (SimTradeImport.Login_C(requestID, InnerUser.GetUserId() ?? "", "", "", "", "") != 0)
            {
                return new ResultInfo(-1, "接口请求失败");
            }
            var resultAuth = _waitFor.WaitFor<string>(requestID.ToString(), 5000);
            if (resultAuth.IsError)
            {
                return new ResultInfo(resultAuth.ErrorNo, resultAuth.ErrorMsg);
            }

            //账户登录
            requestID = Interlocked.Increment(ref _requestID);
            //股期模拟
            if (AdapterCfg.BrokerAccount.Length == 6)
            {
                isCTP = true;
                SimTradeImport.LoginAccount_C(requestID, "", "", InnerUser.GetUserId() ?? "", AdapterCfg.BrokerAccount, AdapterCfg.Password, 5, "", "", "3", false, false, "", "", "", "", "");
            }
            else
            {
                isCTP = false;
                SimTradeImport.LoginAccount_C(requestID, "", "", InnerUser.GetUserId() ?? "", AdapterCfg.BrokerAccount, AdapterCfg.Password, 12, "", "", "3", false, false, "", "", "", "", "");
            }
            
            var result = _waitFor.WaitFor<string>(requestID.ToString(), 5000);
            if (result.IsError)
            {
                return new ResultInfo(result.ErrorNo, result.ErrorMsg);
            }

            // A key that fails to parse is left as 0, and 0 is treated as a failed login. So a
            // successful login always leaves a nonzero _investorKey for later requests.
            ulong.TryParse(result.Data, out _investorKey);
            if (_investorKey == 0)
            {
                return new ResultInfo(-1, "获取投资者唯一编号失败");
            }
            return new ResultInfo();
        }

        #region 查询
        /// <summary>
        /// 查合约
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            // With no symbol, a non-empty cache returns all cached contracts. With a symbol, only
            // a cached match is returned directly. Otherwise the full contract list is fetched,
            // and the whole list is returned even when a symbol was asked for.
            if (_isDisConnected)
            {
                return new ResultInfo<List<ContractInfo>>(1, "连接已断开", null);
            }

            //1.读取合约缓存数据
            lock (_contractDict)
            {
                if (string.IsNullOrWhiteSpace(arg.Symbol) && _contractDict.Count > 0)
                {
                    return new ResultInfo<List<ContractInfo>>(0, "OK", _contractDict.Values.ToList());
                }

                if (!string.IsNullOrWhiteSpace(arg.Symbol) && _contractDict.TryGetValue(arg.Symbol, out var info))
                {
                    return new ResultInfo<List<ContractInfo>>(0, "OK", new List<ContractInfo>() {info});
                }
            }

            int requestID = Interlocked.Increment(ref _requestID);
            // The symbol is not passed to the server, so each cache miss downloads every contract.
            int iResult = SimTradeImport.QueryInstrument_C(requestID,_investorKey, "", "");
            if (iResult != 0)
            {
                return ReqError<List<ContractInfo>>(iResult, "查询合约失败");
            }

            // The wait is 20 seconds, longer than the 5 seconds used elsewhere, because the full
            // list arrives one row per callback.
            var result = _waitFor.WaitFor<List<ContractInfo>>(requestID.ToString(), 20000);

            if (result.IsError || result.Data == null)
            {
                Logger.LogError("moni getcontract error:" + result.ErrorMsg);
                return new ResultInfo<List<ContractInfo>>(result.ErrorNo, result.ErrorMsg, null);
            }

            // New contracts are added, and existing entries are never overwritten. Each new symbol
            // also seeds a margin entry from the contract's long and short ratios. That entry is
            // the only source GetContractMargin reads, and both dictionaries share the
            // _contractDict lock.
            lock (_contractDict)
            foreach (var contract in result.Data)
            {
                if (!_contractDict.ContainsKey(contract.Symbol))
                {
                    _contractDict.Add(contract.Symbol, contract);
                }
                if (!_marginDict.ContainsKey(contract.Symbol))
                {
                    var margin = new ContractMargin()
                    {
                        Symbol = contract.Symbol,
                        Exchange = contract.Exchange,
                        LongMarginRatioByMoney = contract.LongMarginRatio,
                        ShortMarginRatioByMoney = contract.ShortMarginRatio,
                    };
                    _marginDict.Add(contract.Symbol, margin);
                }
            }

            return new ResultInfo<List<ContractInfo>>(0, "OK", result.Data);
        }

        /// <summary>
        /// 查账户
        /// </summary>
        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<AssetInfo>(1, "连接已断开", null);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryAsset_C(requestID, _investorKey);
            if (iResult != 0)
            {
                return ReqError<AssetInfo>(iResult, "查询资金失败");
            }

            // The result is passed through unchanged, including timeouts and server errors.
            return _waitFor.WaitFor<AssetInfo>(requestID.ToString(), 5000);
        }

        /// <summary>
        /// 查委托
        /// </summary>
        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<OrderInfo>>(1, "连接已断开", null);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryOrders_C(requestID, _investorKey, "", "", "","");
            if (iResult != 0)
            {
                return ReqError<List<OrderInfo>>(iResult, "查询委托失败");
            }

            // Rows are gathered in OnRsp and returned as a list without further processing.
            return _waitFor.WaitFor<List<OrderInfo>>(requestID.ToString(), 5000);
        }

        /// <summary>
        /// 查持仓信息（查持仓汇总信息，不区分开平仓仓位）
        /// </summary>
        public ResultInfo<List<PositionInfo>> GetPositionInfo()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<PositionInfo>>(1, "连接已断开", null);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryPosition_C( requestID, _investorKey, "", "", "");
            if (iResult != 0)
            {
                return ReqError<List<PositionInfo>>(iResult, "查询持仓失败");
            }

            // Positions whose symbol is missing from the contract cache are returned without the
            // derived values. Running Init's contract load first fills that cache.
            var resultInfo = _waitFor.WaitFor<List<PositionInfo>>(requestID.ToString(), 5000);
            if (resultInfo.IsError || resultInfo.Data == null)
            {
                return resultInfo;
            }

            lock (_contractDict)
            foreach (var pos in resultInfo.Data)
            {
                if (_contractDict.TryGetValue(pos.Symbol, out var contract))
                {
                    if (isCTP)
                    {
                        // In CTP mode the server's averages are divided by lots times quantity.
                        // For example, an OpenAvgPrice of 50000 with Lots 10 and Position 2
                        // becomes 2500.
                        pos.OpenAvgPrice /= contract.Lots * pos.Position;
                        pos.HoldAvgPrice /= contract.Lots * pos.Position;
                    }
                    // Example: HoldAvgPrice 3000, Lots 10, Position 2 and DropIncome 500 give a
                    // MarketValue of 60500. With an OpenAvgPrice of 2900 the cost is 58000, so
                    // DropIncomeFloat is 2500.
                    pos.MarketValue = pos.HoldAvgPrice * contract.Lots * pos.Position + pos.DropIncome;
                    pos.DropIncomeFloat = pos.MarketValue - pos.OpenAvgPrice * contract.Lots * pos.Position;
                }
            }

            return resultInfo;
        }

        /// <summary>
        /// 查成交
        /// </summary>
        public ResultInfo<List<TradeInfo>> GetTradeInfo()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<TradeInfo>>(1, "连接已断开", null);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryTrades_C(requestID, _investorKey, "", "", "","");
            if (iResult != 0)
            {
                return ReqError<List<TradeInfo>>(iResult, "查询成交失败");
            }

            // Trade rows are gathered in OnRsp and returned unchanged.
            return _waitFor.WaitFor<List<TradeInfo>>(requestID.ToString(), 5000);
        }

        //查手续费
        private Dictionary<string, ContractCommision> _commisionDict = new Dictionary<string, ContractCommision>();
        /// <summary>
        /// Results are cached by symbol. In CTP mode each row's symbol is replaced by the
        /// four-digit form sent to the server, so cache keys use that form.
        /// </summary>
        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<ContractCommision>>(1, "连接已断开", null);
            }

            // With no symbol, the cache is returned if it has entries. If it is empty, the result
            // is OK with null data and no server query is made.
            if (string.IsNullOrWhiteSpace(arg.Symbol) && _commisionDict.Count > 0)
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", _commisionDict.Values.ToList());
            }

            if (!string.IsNullOrWhiteSpace(arg.Symbol) && _commisionDict.TryGetValue(arg.Symbol, out var info))
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision>() { info });
            }
            if (string.IsNullOrWhiteSpace(arg.Symbol))
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", null);
            }
            
            if (!string.IsNullOrEmpty(arg.Symbol))
            {
                // The caller's argument object is changed in place to the four-digit symbol before
                // it is sent to the server.
                arg.Symbol = GetFourNumberFuturesSymbol(arg.Symbol);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            int iResult = SimTradeImport.QueryCommissionRate_C(requestID, _investorKey, arg.Symbol??"", arg.Exchange.ToString());
            if (iResult != 0)
            {
                return ReqError<List<ContractCommision>>(iResult, "查询手续费失败");
            }

            var resultInfo = _waitFor.WaitFor<List<ContractCommision>>(requestID.ToString(), 5000);

            if (resultInfo.IsError || resultInfo.Data == null)
            {
                return new ResultInfo<List<ContractCommision>>(resultInfo.ErrorNo, resultInfo.ErrorMsg, null);
            }

            foreach (var commission in resultInfo.Data)
            {
                if (isCTP)
                {
                    commission.Symbol = arg.Symbol;
                }

                // Existing cache entries are kept, and only symbols not yet present are added.
                if (!_commisionDict.ContainsKey(commission.Symbol))
                {
                    _commisionDict.Add(commission.Symbol, commission);
                }
            }

            return new ResultInfo<List<ContractCommision>>(0, "OK", resultInfo.Data);
        }

        //查保证金
        private Dictionary<string, ContractMargin> _marginDict = new Dictionary<string, ContractMargin>();
        /// <summary>
        /// No server call is made. Margins come only from entries seeded by GetContractInfo, so
        /// before any contract load this returns -1.
        /// </summary>
        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<ContractMargin>>(1, "连接已断开", null);
            }

            lock (_contractDict)
            {
                if (string.IsNullOrWhiteSpace(arg.Symbol) && _marginDict.Count > 0)
                {
                    return new ResultInfo<List<ContractMargin>>(0, "OK",_marginDict.Values.ToList());
                }
                if (!string.IsNullOrWhiteSpace(arg.Symbol) && _marginDict.TryGetValue(arg.Symbol, out var info))
                {
                    return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin>() { info });
                }
            }

            return new ResultInfo<List<ContractMargin>>(-1, "合约保证金率未找到", null);
        }

        //查公告
        public ResultInfo<List<string>> GetNoticeInfo()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<string>>(1, "连接已断开", null);
            }

            // Always succeeds with null data and makes no native request.
            return new ResultInfo<List<string>>(0, "OK", null);
        }
        #endregion

        #region 委托
        /// <summary>
        /// 发送订单
        /// </summary>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo<string>(1, "连接已断开", null);
            }
            //四位合约
            string symbol = GetFourNumberFuturesSymbol(arg.Symbol);
            string strOrderSide = arg.OrderSide.ToOrderSide();
            int iOffset = arg.Offset.ToOffset();

            int requestID = Interlocked.Increment(ref _requestID);
           // Only a negative return counts as a send failure here. Zero and positive returns go on
           // to wait for the response.
           if (SimTradeImport.InsertOrder_C(requestID, _investorKey, symbol,
                    arg.Exchange.ToString(), "1", strOrderSide, iOffset.ToString(), "1",
                    arg.Price, arg.Quantity) < 0)
            {
                return new ResultInfo<string>(-1, "模拟交易-报单异常");
            }
            else
            {
                // A server error is turned into -1 with the server's message. Success passes the
                // wait result through unchanged.
                var resultInfo = _waitFor.WaitFor<string>(requestID.ToString(), 5000);

                if (resultInfo.IsError)
                {
                    Logger.LogError("SimTrade SendOrder error:" + resultInfo.ErrorMsg);
                    return new ResultInfo<string>(-1, resultInfo.ErrorMsg);
                }
                return resultInfo;
            }
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo(1, "连接已断开");
            }
            // The null check comes after the disconnection check, so a disconnected adapter
            // reports code 1 even when the argument is null.
            if (arg == null) return new ResultInfo(-1, "参数不能为空");

            int requestID = Interlocked.Increment(ref _requestID);

            // The cancel is sent with the adapter's own broker account. A null symbol becomes an
            // empty string.
            if (SimTradeImport.CancelOrder_C(requestID, _investorKey, AdapterCfg.BrokerAccount, arg.Exchange.ToString(),
                    arg.OrderID, arg.Symbol??"") < 0)
            {
                return new ResultInfo(-1, "模拟交易-撤单异常");
            }
            else
            {
                var resultInfo = _waitFor.WaitFor<object>(requestID.ToString(), 5000);

                if (resultInfo.IsError)
                {
                    Logger.LogError("SimTrade CancelOrder error:" + resultInfo.ErrorMsg);
                    return new ResultInfo(-1, resultInfo.ErrorMsg);
                }
                return resultInfo;
            }
        }
        #endregion

        #region 银行资金
        /// <summary>
        /// 查流水
        /// 目前都支持按银行查询，非银行状态为不分页的情况
        /// </summary>
        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<TransferSerial>>(1, "连接已断开", null);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            // A null BankID becomes an empty string. Only negative returns are treated as send
            // failures.
            if (SimTradeImport.QueryTransferSerial_C(requestID, _investorKey, arg.BankID??"", 1, "", "") < 0)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "模拟交易-查询流水异常");
            }

            var result = _waitFor.WaitFor<List<TransferSerial>>(requestID.ToString(), 5000);
            if (result.IsError || result.Data == null)
            {
                return new ResultInfo<List<TransferSerial>>(result.ErrorNo, result.ErrorMsg, null);
            }

            return new ResultInfo<List<TransferSerial>>(0, "ok", result.Data);
        }

        //查已绑定银行
        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<ContractBank>>(1, "连接已断开", null);
            }

            // First the account's bank registrations are fetched. No registrations at all gives -1
            // with a message that no bank card is bound.
            var resultAccount = ReqQryAccountregister();
            if (resultAccount.IsError)
            {
                return new ResultInfo<List<ContractBank>>(resultAccount.ErrorNo, resultAccount.ErrorMsg, null);
            }
            if (resultAccount.Data == null || resultAccount.Data.Count == 0)
            {
                return new ResultInfo<List<ContractBank>>(-1, "未绑定银行卡", null);
            }

            // The table of bank names is loaded only once, on the first call where it is empty.
            // Its failure stops the whole call.
            if (bankDict.Count == 0)
            {
                var resBank = ReqQryContractBank();
                if (resBank.IsError)
                {
                    return new ResultInfo<List<ContractBank>>(resBank.ErrorNo, resBank.ErrorMsg, null);
                }
            }

            List<ContractBank> allBank = new List<ContractBank>();
            foreach (var item in resultAccount.Data)
            {
                // Names are filled in by BankID from the loaded table. Registrations with an
                // unknown ID keep the name they already had.
                if (bankDict.ContainsKey(item.BankID))
                {
                    item.BankName = bankDict[item.BankID];
                }
                allBank.Add(item);
            }

            return new ResultInfo<List<ContractBank>>(0, "OK", allBank);
        }

        private ResultInfo<List<ContractBank>> ReqQryAccountregister()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<List<ContractBank>>(1, "连接已断开", null);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            if (SimTradeImport.QueryAccountregister_C(requestID, _investorKey) < 0)
            {
                return new ResultInfo<List<ContractBank>>(-1, "模拟交易-查询账号银期签约异常");
            }

            // A null list with no error is still returned as success; GetContractBanks checks for
            // it.
            var result = _waitFor.WaitFor<List<ContractBank>>(requestID.ToString(), 5000);
            if (result.IsError)
            {
                return new ResultInfo<List<ContractBank>>(result.ErrorNo, result.ErrorMsg, null);
            }

            return new ResultInfo<List<ContractBank>>(0, "ok", result.Data);
        }

        private ResultInfo ReqQryContractBank()
        {
            if (_isDisConnected)
            {
                return new ResultInfo(1, "连接已断开");
            }

            int requestID = Interlocked.Increment(ref _requestID);
            if (SimTradeImport.QueryContractBank_C(requestID, _investorKey) < 0)
            {
                return new ResultInfo(-1, "模拟交易-查询期货公司签约银行异常");
            }

            var result = _waitFor.WaitFor<List<ContractBank>>(requestID.ToString(), 5000);
            if (result.IsError || result.Data == null)
            {
                return new ResultInfo(result.ErrorNo, result.ErrorMsg);
            }

            // Duplicate BankIDs keep the first name seen.
            foreach (var bank in result.Data)
            {
                if (!bankDict.ContainsKey(bank.BankID))
                {
                    bankDict.Add(bank.BankID, bank.BankName);
                }
            }

            return new ResultInfo(0, "ok");
        }

        //查银行余额
        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo<double>(1, "连接已断开", 0);
            }

            int requestID = Interlocked.Increment(ref _requestID);
            // The passwords from the argument go straight to the native query. Only negative
            // returns count as send failures.
            if (SimTradeImport.QueryBankAccountMoney_C(requestID, _investorKey, arg.BankID,1 , arg.FundPassword, arg.BankPassword) < 0)
            {
                return new ResultInfo<double>(-1, "模拟交易-查询银行余额异常", 0);
            }

            // The balance is posted by OnRsp as a double and returned as is.
            var result = _waitFor.WaitFor<double>(requestID.ToString(), 5000);
            if (result.IsError)
            {
                return new ResultInfo<double>(result.ErrorNo, result.ErrorMsg, 0);
            }
            return new ResultInfo<double>(0, "ok", result.Data);
        }
        
        /// <summary>
        /// 发起银行资金转期货请求
        /// </summary>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo(1, "连接已断开");
            }

            try
            {
                int requestID = Interlocked.Increment(ref _requestID);
                // Any nonzero return counts as a send failure here, unlike the order methods,
                // which only reject negative returns.
                if (SimTradeImport.FromBankToFuture_C(requestID, _investorKey, arg.BankID, 1, arg.FundPassword, arg.BankPassword, arg.TradeAmount) != 0)
                {
                    return new ResultInfo(-1, "模拟交易-银转期异常");
                }
                return _waitFor.WaitFor<object>(requestID.ToString(), 5000);
            }
            finally
            {
                // Because it sits in a finally block, OnBankBrokerChanged is raised after every
                // attempt: success, server error, timeout, and even the early -1 return.
                OnBankBrokerChanged?.Invoke();
            }
        }

        /// <summary>
        /// 发起期货资金转银行
        /// </summary>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo(1, "连接已断开");
            }

            try
            {
                int requestID = Interlocked.Increment(ref _requestID);
                if (SimTradeImport.FromFutureToBank_C(requestID, _investorKey, arg.BankID, 1, arg.FundPassword, arg.BankPassword, arg.TradeAmount) != 0)
                {
                    return new ResultInfo(-1, "模拟交易-期转银异常");
                }

                return _waitFor.WaitFor<object>(requestID.ToString(), 5000);
            }
            finally
            {
                // As with the transfer in the other direction, listeners are notified whatever the
                // outcome.
                OnBankBrokerChanged?.Invoke();
            }
        }
        #endregion

        #region 结算
        /// <summary>
        /// 查结算
        /// </summary>
        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            if (_isDisConnected)
            {
                return new ResultInfo<string>(1, "连接已断开", null);
            }

            // Only CTP mode asks the server. Other accounts get a fixed success text saying there
            // is no settlement statement.
            if (isCTP)
            {
                int requestID = Interlocked.Increment(ref _requestID);
                if (SimTradeImport.QuerySettlementInfo_C(requestID, _investorKey, AdapterCfg.BrokerID ?? "", AdapterCfg.BrokerAccount, arg.TradingDay.ToString()) != 0)
                {
                    return new ResultInfo<string>(-1, "新版SDK-查询结算单异常");
                }
                var result = _waitFor.WaitFor<List<string>>(requestID.ToString(), 5000);

                if (result.IsError)
                {
                    return new ResultInfo<string>(result.ErrorNo, result.ErrorMsg);
                }

                string strInfos = string.Empty;
                if (result.Data != null)
                {
                    foreach (var str in result.Data)
                    {
                        // Pieces are joined in the order their callbacks arrived, with no
                        // separator.
                        strInfos += str;
                    }
                }

                return new ResultInfo<string>(0, "ok", strInfos);                
            }

            return new ResultInfo<string>(0, "OK", "模拟交易无结算单");
        }

        /// <summary>
        /// 查询结算确认
        /// </summary>
        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            if (_isDisConnected)
            {
                return new ResultInfo<int>(1, "连接已断开", 0);
            }

            // In CTP mode the int comes from the confirm-check handling in OnRsp, where -1 means
            // not confirmed and 0 means confirmed. Other modes report 0 without a query.
            if (isCTP)
            {
                int requestID = Interlocked.Increment(ref _requestID);
                if (SimTradeImport.QuerySettlementInfoConfirm_C(requestID, _investorKey, AdapterCfg.BrokerID ?? "", AdapterCfg.BrokerAccount) != 0)
                {
                    return new ResultInfo<int>(-1, "新版SDK-查询结算单是否确认异常");
                }

                var resultInfo = _waitFor.WaitFor<int>(requestID.ToString(), 5000);
                return resultInfo;
            }

            return new ResultInfo<int>(0, "OK", 0);
        }

        /// <summary>
        /// 确认结算
        /// </summary>
        public ResultInfo SettlementInfoConfirm()
        {
            if (_isDisConnected)
            {
                return new ResultInfo(1, "连接已断开");
            }

            // Only CTP mode sends a confirmation. Other modes return plain success.
            if (isCTP)
            {
                int requestID = Interlocked.Increment(ref _requestID);
                if (SimTradeImport.ConfirmSettlementInfo_C(requestID, _investorKey, AdapterCfg.BrokerID ?? "", AdapterCfg.BrokerAccount) != 0)
                {
                    return new ResultInfo<int>(-1, "新版SDK-确认结算单异常");
                }
                var resultInfo = _waitFor.WaitFor<int>(requestID.ToString(), 5000);
                return resultInfo;
            }
            
            return new ResultInfo();
        }

        //中金令牌
        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            // Returns a default success result with no native call.
            return new ResultInfo<CFMMCTradingAccount>();
        }
        #endregion

        #region 修改密码
        /// <summary>
        /// 修改银行账户密码
        /// </summary>
        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            // Password changes are always rejected for this adapter.
            return new ResultInfo(-1, "模拟交易不支持修改密码");
        }

        /// <summary>
        /// 修改交易密码
        /// </summary>
        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            return new ResultInfo(-1, "模拟交易不支持修改密码");
        }

        /// <summary>
        /// 查询交易参数 Arg：无 返回：BrokerTradingParams
        /// </summary>
        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            // Fixed parameters with no native request. Init copies ProfitAlgorithm from here into
            // AdapterCfg.
            return new ResultInfo<BrokerTradingParams>(0,"OK",new BrokerTradingParams()
            {
                ProfitAlgorithm = ProfitAlgorithm.AllIncome,
            });
        }
        #endregion

        /// <summary>
        /// Left empty; the native API is released only in Dispose.
        /// </summary>
        public void Stop()
        {

        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls release the native API only once.
            if (_disposed) return;

            _disposed = true;
            SimTradeImport.Release_C();
        }

        public void LogInfo(string msg)
        {
            Logger.LogInfo(msg);
        }
        public void LogError(string msg)
        {
            Logger.LogError(msg);
        }

        #region 共用
        /// <summary>
        /// This key is reserved for the login handshake between OnFrontConnected and Init. Normal
        /// request numbers start at 1 from Interlocked.Increment and stay far below int.MaxValue.
        /// </summary>
        private int _reqLoginID = int.MaxValue;
        
        /// <summary>
        /// This is the meeting point between calling threads and the native callback. OnRsp posts
        /// results under the request number as a string, and callers wait on the same key.
        /// </summary>
        private readonly ResponseWaitFor _waitFor = new ResponseWaitFor();

        /// <summary>
        /// Contracts are keyed by Symbol. Every access locks this dictionary, and the same lock
        /// also guards _marginDict.
        /// </summary>
        private Dictionary<string, ContractInfo> _contractDict = new Dictionary<string, ContractInfo>();

        /// <summary>
        /// Maps BankID to bank name. It is filled once by ReqQryContractBank and read by
        /// GetContractBanks.
        /// </summary>
        private Dictionary<string, string> bankDict = new Dictionary<string, string>();
        #endregion
        /// <summary>
        /// 返回结果
        /// </summary>
        private ResultInfo ReqError(int iResult, string errMsg)
        {
            // The non-generic form wraps the generic one with object as the data type.
            return ReqError<object>((int)iResult, errMsg);
        }

        /// <summary>
        /// 返回结果
        /// </summary>
        private ResultInfo<T> ReqError<T>(int iResult, string errMsg)
        {
            //返回0表示接口调用成功，返回值对请求的响应通过回调函数通知，一次请求，一定会有一次回调。
            //返回负数表示本地网络故障
            //返回-2表示未处理请求超过许可数
            //返回-3表示每秒发送请求数超过许可数
            if (iResult == 0) return new ResultInfo<T>(0, "OK", default(T));

            // Codes -1, -2 and -3 get fixed messages. Any other nonzero code, positive or
            // negative, becomes -1 with the caller's message. For example, QueryOrders_C returning
            // 5 gives -1 with the order-query failure text.
            if (iResult == -1)      //返回-1表示网络连接失败
                return new ResultInfo<T>(-1, "网络连接失败", default(T));
            else if (iResult == -2)      //返回-2表示未处理请求超过许可数
                return new ResultInfo<T>(-2, "未处理请求超过许可数", default(T));
            else if (iResult == -3)      //返回-3表示每秒发送请求数超过许可数
                return new ResultInfo<T>(-3, "请求太频繁，请稍后再试", default(T));
            else
                return new ResultInfo<T>(-1, errMsg, default(T));
        }


        private string GetFourNumberFuturesSymbol(string threeSymbol)
        {
            if (string.IsNullOrEmpty(threeSymbol))
            {
                return string.Empty;
            }
            // Letters and digits are split apart. For "MA001", strSymbol is "MA" and strNum is
            // "001". A symbol with other characters leaves them in strNum, the parse fails, and
            // the input is returned unchanged.
            var strSymbol = Regex.Replace(threeSymbol, "[0-9]", "", RegexOptions.IgnoreCase); //只保留字母
            var strNum = Regex.Replace(threeSymbol, "[a-z]", "", RegexOptions.IgnoreCase); //只保留数字
            int iNum = 0;
            if (int.TryParse(strNum, out iNum))
            {
                // Only codes below 1000 are widened. Four-digit codes and non-numeric input are
                // returned as given, and empty input gives an empty string.
                if (iNum < 1000)
                {
                    int iYear = 0;

                    int.TryParse(_exchangeTime.ToString("yyMM"), out iYear);
                    // Example: if _exchangeTime gives a yyMM value of 2912, hundredth is 2000.
                    // Digits 001 give 2001, which is below 2912, so 1000 is added and the result
                    // is "MA3001". Digits 912 would give 2912, which is kept as "MA2912".
                    int hundredth = iYear / 1000 * 1000;
                    iNum = iNum + hundredth;
                    if (iNum < iYear)
                    {
                        iNum += 1000;
                    }
                    return strSymbol + iNum;
                }
            }

            return threeSymbol;
        }

        /// <summary>
        /// 连接成功回调，当无错误时，此时做资金账户登录操作
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void FrontConnectedDel();
        /// <summary>
        /// 断开连接时，SDK内部会自动重新连接，无需用户手动处理
        /// </summary>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void FrontDisConnectedDel(int code, string msg);

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="funcID"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        /// <param name="result"></param>
        /// <param name="requestID"></param>
        /// <param name="isLast"></param>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public delegate void RspDel(int funcID, int code, string msg,string result, int requestID,bool isLast);

        /// <summary>
        /// Starts as the local clock time and is replaced by the trading day from the account-login
        /// reply in OnRsp. Symbol widening uses whichever value is current.
        /// </summary>
        DateTime _exchangeTime = DateTime.Now;
    }
}
