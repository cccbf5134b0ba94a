/*
 * Groups the constants for the copy-data protocol with the trade side. It holds integer message
 * type codes, string keys for extern requests and order lines, account action strings, and
 * price-line flags. Every member is const, so C# inlines its value into each caller at compile
 * time, and changing a value means rebuilding every assembly that uses it. The type codes are
 * neither declared in numeric order nor contiguous, so a new code must be checked against the
 * whole list for clashes.
 */
using System;

namespace Product.Voyager.Trade.TradeProtocol
{
    static class IntradeConst
    {
        /// <summary>
        /// Masking a value with 0xff keeps only its low eight bits, 0 to 255; for example, 0x1A0
        /// &amp; 0xff is 0xA0.
        /// </summary>
        public const int CPYDATA_TYPE_MASK = 0xff;
        public const int CPYDATA_HQ_DATA = 0;
        public const int CPYDATA_WND_HANDLE = 2;
        public const int CPYDATA_CALL_KEYSPRITE = 5;
        public const int CPYDATA_LOGIN_PASS = 7;
        public const int CPYDATA_TRANSFER_JSON_DATA = 20;
        public const int CPYDATA_XD_LOCK_ACTION = 21;
        //        -----------------------------------
        // Structure            | Description
        //----------+------------------------+-------
        // Type     |CPYDATA_XD_LOCK_ACTION  |
        // Total    |CPYDATA_XD_LOCK_ACTION  |
        // CopyData |Login Module window     |
        //          |handle                  |
        //----------+------------------------+-
        // Param2   |login session id        |
        //          |'0':login session        |
        //          |'1':login session        |
        //----------+------------------------+-
        // Param3   |action type             |
        // "zyy_tongbu"    | 登陆会话同步成功 |
        // "zyy_mairu"     | 买入界面显示     |
        // "zyy_maichu"    | 卖出界面显示     |
        // "zyy_btnclicked"| 登陆、退出按钮点击 |
        //----------+------------------------+--
        // Param4   |user account width char |
        // 空      | 无登陆会话               |
        // 有内容表示登陆成功 |
        // 空         |  无需改变登陆会话        |
        // 有内容      |  需改变登陆会话为该内容 |
        // 空       | 当前登陆账号未登录        |

        public const int CPYDATA_XD_CHANGE_USER = 22;
        public const int CPYDATA_HQ_DATA_XML = 12;
        public const int CPYDATA_EXTERN_DATA_XML = 13;
        public const int CPYDATA_ASK_PASSPORT = 14;
        public const int CPYDATA_SHOW_MINIXD = 16;
        public const int CPYDATA_YH_TRANS_DATA = 24;
        /// <summary>
        /// 0xA0 is 160 in decimal, and it is the only message type code here written in hex.
        /// </summary>
        public const int CPYDATA_GLT_STOCK_CHANGE = 0xA0;       /*转债协议*/
        public const int CPYDATA_READDES = 117;
        public const int CPYDATA_WRITEDES = 118;
        /// <summary>
        /// Spelled CPYDARA; callers must use this exact name.
        /// </summary>
        public const int CPYDARA_NOTIFY_SYNC_STATE = 119;
        //如需折叠窗口时交易端发送此消息；收到此消息后直接设为可折叠
        //         |Type    | CPYDATA_BRATENOR_WEITUO                        |
        //         |Total   | sizeof(COPYDATASTRUCT)                     |
        //         |Param1  | HWND for controller--交易端窗口Handle      |
        //         |Param2  | "weituoStateChanged"                       |
        //         |Param3  | "expanded"或"collapsed"--交易端是否折叠状态  |
        public const int CPYDATA_BRATENOR_WEITUO = 129;
        public const int CPYDATA_HQJY_UNIT_MSG = 208;
        public const int EVT_XIADAN_LOGIN = 256;//下单发送登陆消息

        /// <summary>
        /// Key names used in extern request data. Their casing is not uniform, for example "market"
        /// in lowercase and "DATE" in uppercase, so use the constants rather than retyping the
        /// strings.
        /// </summary>
        public const string EXTN_REQUEST_UID = "UID";
        public const string EXTN_REQUEST_CMD = "Command";
        public const string EXTN_REQUEST_CODE = "CodeList";
        public const string EXTN_REQUEST_MARKET = "market";
        public const string EXTN_REQUEST_TIME = "DateTime";
        public const string EXTN_REQUEST_DATA = "DataType";
        public const string EXTN_REQUEST_DATE = "DATE";
        public const string EXTN_REQUEST_MONEY = "MONEY";

        public const string TRNED_ORDER_LINE_STOCK = "Stock";
        public const string TRNED_ORDER_LINE_PRICE = "Price";
        public const string TRNED_ORDER_LINE_TYPE = "Type";
        public const string TRNED_ORDER_LINE_CONDITION_BATCH = "ConditionBatch";

        /// <summary>
        /// CopyDataMessage.AccountProtocol msgType
        /// </summary>
        public const string XD_ZYY_TONGBU = "zyy_tongbu";
        /// <summary>
        /// These action strings match the Param3 values listed for CPYDATA_XD_LOCK_ACTION above.
        /// </summary>
        public const string XD_ZYY_MAIRU = "zyy_mairu";
        public const string XD_ZYY_MAICHU = "zyy_maichu";
        public const string XD_ZYY_BTNCLICKED = "zyy_btnclicked";
        /// <summary>
        /// Holds a single space, not an empty string.
        /// </summary>
        public const string COPYDATA_KEY = " ";
        public const string ACCOUNT_TRADE_CODE = "TradeCode";
        public const string ACCOUNT_LOGIN_IN = "xd_login";
        public const string ACCOUNT_LOGIN_EXIT = "xd_exit";
        public const string ACCOUNT_USER_CHANGE = "xd_change";
        /// <summary>
        /// Declared internal, so unlike the rest it is visible only inside this assembly.
        /// </summary>
        internal const string GETKLINEBST = "get_kline_bst";
        /// <summary>
        /// Bid and ask are the strings "1" and "2", so they compare as text, not as numbers.
        /// </summary>
        public const string PRICE_LINE_BID = "1";
        public const string PRICE_LINE_ASK = "2";
    }
}
