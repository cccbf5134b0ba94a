/*
 * Declares the native entry points that the simulated trading code calls through P/Invoke, all
 * with the Cdecl convention, together with a set of integer callback type codes. SimTradeImport
 * covers setup and release of the API, login, queries, order entry and cancellation, bank
 * transfers and settlement, and each request call takes a caller-chosen request id and returns an
 * int. SubRspMethod hands a managed delegate to the native side along with an int type, and
 * SimTradeFunc groups named int constants of that same form. Strings default to empty on the
 * optional query filters, so the native side receives empty text rather than null when a filter is
 * omitted.
 */
using System;
using System.Runtime.InteropServices;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// Each extern method binds by EntryPoint to the export of the same name; renaming a C# method
    /// leaves the binding intact, but the parameter order and types must match the native signature
    /// exactly.
    /// </summary>
    public class SimTradeImport
    {
        /// <summary>
        /// Resolved by the runtime's normal DLL search when the first extern method is called, so a
        /// missing library shows up then as DllNotFoundException.
        /// </summary>
        private const string DllName = "ConditionCppWrap.dll";

        /// <summary>
        /// Marshals the log path as UTF-16 because CharSet is Unicode, while most other string
        /// imports here use Ansi or None, which the runtime treats as Ansi.
        /// </summary>
        [DllImport(DllName, EntryPoint = "CreateApi_C", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CreateApi_C(string logPath, bool isWriteLog);

        /// <summary>
        /// A C# bool is marshalled by default as a four-byte Win32 BOOL, so the native parameter
        /// must be declared with that width.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetReconnect_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetReconnect_C(bool need_reconnect);

        [DllImport(DllName, EntryPoint = "SetSoftwareLicense_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSoftwareLicense_C(string license);

        [DllImport(DllName, EntryPoint = "SetHeartBeatInterval_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHeartBeatInterval_C(int i);

        [DllImport(DllName, EntryPoint = "RegisterFront_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterFront_C(string address);

        [DllImport(DllName, EntryPoint = "Init_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Init_C();

        [DllImport(DllName, EntryPoint = "Release_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release_C();

        #region 登录

        /// <summary>
        /// Login strings are converted to the system ANSI code page, so characters outside it are
        /// replaced during marshalling.
        /// </summary>
        [DllImport(DllName, EntryPoint = "Login_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Login_C(int requestId, string clientId, string pwd, string version, string pcName, string hostName);

        /// <summary>
        /// The trailing optional strings are filled with empty strings at each call site by the C#
        /// compiler, not by the native library.
        /// </summary>
        [DllImport(DllName, EntryPoint = "LoginAccount_C", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoginAccount_C(int requestId, string qs_id, string wt_id, string client_id, string investor_id, string pwd, int interface_type, string collect_info, string client_info, string account_type, bool is_auto_confirm, bool is_sync_position, string trade_ip="", string broker_id="",string app_id="",string authcode="",string user_product_info="");

        #endregion

        #region 查询
        /// <summary>
        /// The investor is identified here by a 64-bit key rather than the string ids used at
        /// login.
        /// </summary>
        [DllImport(DllName, EntryPoint = "QueryAsset_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryAsset_C(int requestId, UInt64 investorId);

        /// <summary>
        /// Filters left at their empty defaults are passed as empty strings; the same pattern holds
        /// for trades, positions, commission rates and instruments.
        /// </summary>
        [DllImport(DllName, EntryPoint = "QueryOrders_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryOrders_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "", string insert_time_start = "", string insert_time_end = "");

        [DllImport(DllName, EntryPoint = "QueryTrades_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryTrades_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "", string insert_time_start = "", string insert_time_end = "");

        [DllImport(DllName, EntryPoint = "QueryPosition_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryPosition_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "", string histirical = "");

        [DllImport(DllName, EntryPoint = "QueryPositionDetail_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryPositionDetail_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "");

        [DllImport(DllName, EntryPoint = "QueryCommissionRate_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryCommissionRate_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "");

        [DllImport(DllName, EntryPoint = "QueryInstrument_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryInstrument_C(int requestId, UInt64 investor_key, string instrument_id = "", string exchange_id = "");

        /// <summary>
        /// Direction and offset are passed as strings, so values from ToOrderSide or ToOffset must
        /// be turned into text before this call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "InsertOrder_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InsertOrder_C(int request_id, UInt64 investor_key, string instrument_id, string exchange_id, string price_type, string direction, string offset_flag, string hedge_flag, double price, int volumn);

        [DllImport(DllName, EntryPoint = "CancelOrder_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CancelOrder_C(int request_id, UInt64 investor_key, string investor_id, string exchange_id, string order_sys_id, string instrument_id);

        [DllImport(DllName, EntryPoint = "QueryTransferSerial_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryTransferSerial_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string start_date = "", string end_date = "");

        [DllImport(DllName, EntryPoint = "QueryBankAccountMoney_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryBankAccountMoney_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string password, string bank_password);

    
        #endregion

        #region 银期
        [DllImport(DllName, EntryPoint = "QueryContractBank_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryContractBank_C(int requestId, UInt64 investor_key);

        [DllImport(DllName, EntryPoint = "QueryAccountregister_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryAccountregister_C(int requestId, UInt64 investor_key);

        /// <summary>
        /// Both transfer directions take the same parameters, with the amount as a double.
        /// </summary>
        [DllImport(DllName, EntryPoint = "FromBankToFuture_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FromBankToFuture_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string password, string bank_password,double trade_amount);

        [DllImport(DllName, EntryPoint = "FromFutureToBank_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FromFutureToBank_C(int requestId, UInt64 investor_key, string bank_id, int currency_id, string password, string bank_password,double trade_amount);
    
        #endregion

        #region 结算

        /// <summary>
        /// Settlement confirmation and both settlement queries identify the account by broker id
        /// and investor id strings in addition to the investor key.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ConfirmSettlementInfo_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConfirmSettlementInfo_C(int requestId, UInt64 investor_key, string broker_id, string investor_id);

        [DllImport(DllName, EntryPoint = "QuerySettlementInfoConfirm_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QuerySettlementInfoConfirm_C(int requestId, UInt64 investor_key, string broker_id, string investor_id);

        [DllImport(DllName, EntryPoint = "QuerySettlementInfo_C", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QuerySettlementInfo_C(int requestId, UInt64 investor_key, string broker_id, string investor_id, string trading_day);

        #endregion

        /// <summary>
        /// The delegate is turned into a native function pointer for this call; the caller must
        /// keep a reference to the delegate alive for as long as native code may invoke it, or the
        /// garbage collector can reclaim it.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SubRspMethod", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SubRspMethod(Delegate func, int funcType);


        /// <summary>
        /// Declared from the Windows kernel32 library, which converts text in a given code page to
        /// UTF-16; the wide output is marshalled as LPWStr.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "MultiByteToWideChar")]
        public static extern int MultiByteToWideChar(int codePage, int dwFlags, string lpMultiByteStr, int cchMultiByte,
        [MarshalAs(UnmanagedType.LPWStr)] string lpWideCharStr, int cchWideChar);
    }

    /// <summary>
    /// Named integer codes grouped by purpose: connection, login, queries, transfers, order and
    /// trade events, order actions and settlement.
    /// </summary>
    public class SimTradeFunc
    {
        /// <summary>
        /// Connection codes start at 1 and login codes follow at 3 to 5, while queries begin at 20.
        /// </summary>
        public const int FRONT_CONNECT = 1;
        public const int FRONT_DISCONNECT = 2;

        public const int LOGIN = 3;
        public const int LOGIN_ACCOUNT = 4;
        public const int CLIENT_ACCOUNT_KILLED = 5;
        
        /// <summary>
        /// Query codes run consecutively from 20 to 31 and the following transfer, event, order and
        /// settlement codes continue without gaps up to 41.
        /// </summary>
        public const int QUERY_ASSERT = 20;
        public const int QUERY_ORDER = 21;
        public const int QUERY_TRADE = 22;
        public const int QUERY_POSITION = 23;
        public const int QUERY_POSITION_DETAIL = 24;
        public const int QUERY_COMMISSION_RATE = 25;
        public const int QUERY_MARGIN_RATE = 26;
        public const int QUERY_INSTRUMENT = 27;
        public const int QUERY_CONTRACT_BANK = 28;
        public const int QUERY_ACCOUNT_REGISTER = 29;
        public const int QUERY_TRANSFERSERIAL = 30;
        public const int QUERY_BANK_ACCOUNT_MONEY = 31;

        public const int FROM_BANK_TO_FUTURES = 32;
        public const int FROM_FUTURES_TO_BANK = 33;

        public const int ORDER_EVENT = 34;
        public const int TRADE_EVENT = 35;

        public const int CANCEL_ORDER_ERROR = 36;

        public const int ORDER_INSERT = 37;
        public const int ORDER_CANCEL = 38;

        public const int CONFIRM_SETTLEMENTINFO = 39;    // 确认结算信息
        public const int QUERY_SETTLEMENTINFO = 40;      // 查询结算信息
        public const int QUERY_SETTLEMENTINFO_CONFIRM = 41; // 查询结算信息确认
    }
}
