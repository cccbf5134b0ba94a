/*
 * Gathers the constants used when the quote side and the trade side exchange messages. These cover
 * copy-data message kinds and masks, XML request keys and reply templates, command strings, window
 * show codes, mode names, service-number login commands, code-list keys and price-line values.
 * Nothing here runs. Each value matters only where other code sends it or compares against it.
 * Renaming a constant is local, but changing its value changes what the other side receives or
 * matches.
 */
using System;

namespace Product.B2B
{
    /// <summary>
    /// Every member is const, so its value is copied into the code that uses it at build time.
    /// Callers built against an older value keep the old one until they are rebuilt.
    /// </summary>
    public static class IntradeConst
    {
        #region CopyData类型定义
        /// <summary>
        ///  数值意义：
        ///     0-行情交易数据（自定义数据结构TransferEntity，见下节）；
        ///     2-自定义数据结构，wParam= lParam=句柄（UINT）；
        ///     3-自定义数据结构，wParam= lParam=句柄（LPCTSTR）；
        ///     5-触发精灵输入串，wParam=输入串（LPCTSTR），lParam=0；
        /// </summary>
        public const int CPYDATA_TYPE_MASK = 0xFF;
        /// <summary>
        /// Every copy-data kind here is at most 0xD0, so it fits in the low byte kept by
        /// CPYDATA_TYPE_MASK. EVT_XIADAN_LOGIN, 1 &lt;&lt; 8 = 256, sits just above that byte. For
        /// example, (256 | 0x07) = 0x107, and 0x107 &amp; 0xFF gives 0x07 back. The list is not
        /// sorted by value, so check the whole set for a clash before adding a kind.
        /// </summary>
        public const int CPYDATA_HQ_DATA = 0x00;                            // FLAG: 包含各类HQ数据
        public const int CPYDATA_WND_HANDLE = 0x02;                         // 获取句柄的回调
        public const int CPYDATA_CALL_KEYSPRITE = 0x05;                     // 调用 key sprite
        public const int CPYDATA_LOGIN_PASS = 0x07;
        public const int CPYDATA_TRANSFER_JSON_DATA = 0x14;                 // 行情站页面间传输数据 
        public const int CPYDATA_XD_LOCK_ACTION = 0x15;
        public const int CPYDATA_XD_CHANGE_USER = 0x16;
        public const int CPYDATA_HQ_DATA_XML = 0x0C;                    // FLAG: 包含各类XML数据 
        public const int CPYDATA_EXTERN_DATA_XML = 0x0D;
        public const int CPYDATA_ASK_PASSPORT = 0x0E;
        public const int CPYDATA_SHOW_MINIXD = 0x10;                //显示MINISXD的回调消息
        public const int CPYDATA_YH_TRANS_DATA = 0x18;        // 请求信息数据申请结果
        public const int CPYDATA_XD_CHANGE_USER_NEW = 0x23;
        public const int CPYDATA_GLT_STOCK_CHANGE = 0xA0;
        public const int CPYDATA_READDES = 0x75;
        public const int CPYDATA_WRITEDES = 0x76;
        public const int CPYDARA_NOTIFY_SYNC_STATE = 0x77;
        public const int CPYDATA_BRATENOR_WEITUO = 0x81;

        /// <summary>
        /// 交易行派发的回调(包括去双下单,切换到下单标签页,分享)
        /// </summary>
        public const int CPYDATA_HQJY_UNIT_MSG = 0xD0;
        /// <summary>
        /// 公共交易包数据
        /// </summary>
        public const int CPYDATA_COMMONPKBS_DATA = 0x22; //公共交易包当成老的三合一，传递数据由OCM获取
        /// <summary>
        /// 返回登录界面
        /// </summary>
        public const int CPYDATA_BACK_LOGIN_PAGE = 0x24;
        /// <summary>
        /// 下单登入标志
        /// </summary>
        public const int EVT_XIADAN_LOGIN = 1 << 8;
        #endregion

        #region Const request
        /// <summary>
        /// Key names used inside an external request. The string values are what is written and
        /// looked up, so they must match the other side exactly.
        /// </summary>
        public const string EXTN_REQUEST_UID = "UID";
        public const string EXTN_REQUEST_CMD = "Command";
        public const string EXTN_REQUEST_CODE = "CodeList";
        public const string EXTN_REQUEST_MARKET = "Market";
        public const string EXTN_REQUEST_TIME = "DateTime";
        public const string EXTN_REQUEST_DATA = "DataType";
        public const string EXTN_REQUEST_DATE = "DATE";
        public const string EXTN_REQUEST_MONEY = "MONEY";
        #endregion
        #region 回报XML字段
        //証券番号
        public const string TRNED_ORDER_LINE_STOCK = "Stock";
        //価格
        public const string TRNED_ORDER_LINE_PRICE = "Price";
        //種類
        public const string TRNED_ORDER_LINE_TYPE = "Type";
        #endregion
        #region Command
        /// <summary>
        /// Guide-page commands all share the lowercase zyy_ prefix. Each is sent as exact text.
        /// </summary>
        public const string XD_ZYY_TONGBU = "zyy_tongbu"; //指引页通知XD刷新
        public const string XD_ZYY_MAIRU = "zyy_mairu"; //指引页通知XD买入
        public const string XD_ZYY_MAICHU = "zyy_maichu"; //指引页通知XD卖出
        public const string XD_ZYY_BTNCLICKED = "zyy_btnclicked"; //指引页通知XD已ickbutton

        public const string COPYDATA_KEY = " ";

        /// <summary>
        /// SW_MAXIMIZE 3 and SW_SHOW 5 have the same numbers as the Win32 ShowWindow commands of
        /// those names.
        /// </summary>
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOW = 5;
        public const int SW_CLOSE = 18;

        public const int XD_MINI_STYLE_NOSIZE = 1;

        /// <summary>
        /// The data type occupies the low four bits. For a value of 0x31, 0x31 &amp; 0x0F = 1,
        /// which is DATA_TYPE_ENCRYPT. For 0x30, the result is 0, which is DATA_TYPE_NORMAL.
        /// </summary>
        public const int DATA_TYPE_MASK = 0x0F;
        public const int DATA_TYPE_NORMAL = 0;
        public const int DATA_TYPE_ENCRYPT = 1;

        /// <summary>
        /// Account keys and account commands. The login, exit and change commands share the xd_
        /// prefix, so keep that prefix when adding a related command.
        /// </summary>
        public const string ACCOUNT_TRADE_CODE = "TradeCode";
        public const string ACCOUNT_CUSTOM_NUM = "CustomNum";
        public const string ACCOUNT_LOGIN_IN = "xd_login";
        public const string ACCOUNT_LOGIN_EXIT = "xd_exit";
        public const string ACCOUNT_USER_CHANGE = "xd_change";
        public const string STOCKHOLDING_UPDATE = "update_stockholding";
        public const string BSPOINT_REMOVE_ALL = "xd_bsremoveall";
        public const string UPDATE_USER_STATUS = "update_user_status";
        public const string SPLICED_ACCOUNT = "SplicedAccount";

        public const string XD_REQUEST = "xd_request";
        public const string CX_QCGMX = "cx_qcgmx";

        public const string TRANS_CMD_FOCUS = "focus_yhb"; //行情界面HQ触发给交易xd

        #endregion

        #region Protocol
        public const string Curtab = "curtab";
        public const string All_Curtab = "yhb_all_curtab";

        /// <summary>
        /// A reply template with empty stockcode, datatype and dataresult elements, plus a fixed
        /// translate table that maps item ids to names. It declares GB2312, so whatever turns it
        /// into bytes must use that encoding for the declaration to stay true.
        /// </summary>
        public const string reply_hq_xml_head = "<?xml version=\"1.0\" encoding=\"GB2312\"?> <reply period=\"0\" uid=\"0\"><request><stockcode></stockcode><datatime begian=\"-1\" end=\"0\"/><datatype></datatype></request><translatetable><item id=\"3837076\" name=\"snew\"/><item id=\"3837076\" name=\"snew.SNEW\"/><item id=\"199112\" name=\"zhangdiefu\"/><item id=\"199112\" name=\"zhangdiefu.ZHANGDIEFU\"/><item id=\"1\" name=\"DATETIME\"/></translatetable><dataresult></dataresult></reply>";
        /// <summary>
        /// A shorter reply template with a single empty notify_stockcode element and the same
        /// GB2312 declaration.
        /// </summary>
        public const string reply_hq_notify_code_change = "<?xml version=\"1.0\" encoding=\"GB2312\"?><reply><notify_stockcode></notify_stockcode></reply>";
        
        /// <summary>
        /// Every unit command starts with hqjy_unit_, and the suffix after it selects the action.
        /// </summary>
        public const string UNIT_UPDATE_STATUS = "hqjy_unit_updatestatus";
        public const string UNIT_CHECK_STATUS = "hqjy_unit_checkstatus";
        public const string UNIT_CXXG_STATUS = "hqjy_unit_cxxg";
        public const string UNIT_CXZJ_STATUS = "hqjy_unit_cxzj";
        public const string UNIT_CXGP_STATUS = "hqjy_unit_cxgp";
        public const string UNIT_CXWT_STATUS = "hqjy_unit_cxwt";
        public const string UNIT_CXCJ_STATUS = "hqjy_unit_cxcj";

        public const string UNIT_WTJY_STATUS = "hqjy_unit_wtjy";
        public const string UNIT_JYSG_STATUS = "hqjy_unit_yjsg";
        public const string UNIT_CXHQ_STATUS = "hqjy_unit_cxhq";
        public const string UNIT_YGJE_STATUS = "hqjy_unit_ygje";
        public const string UNIT_STOCK_SUBSCRIBE_STATUS = "hqjy_unit_stocksubscribe";
        public const string UNIT_COUNTMONEY_STATUS = "hqjy_unit_countmoney";

        public const string PTWT_KCWT = "ptwt_kcwt";

        public const string XG_INFO_SIMPLE = "xg_info_simple";

        /// <summary>
        /// Query commands share the query_ prefix, and each suffix names what is queried.
        /// </summary>
        public const string QUERY_ZIJIN = "query_zijin";
        public const string QUERY_GUPIAO = "query_gupiao";
        public const string QUERY_WEITUO = "query_weituo";
        public const string QUERY_CHEDAN = "query_chedan";
        public const string QUERY_CHENGJIAO = "query_chengjiao";
        

        public const string CX_XGINFO = "cx_xginfo";

        public const string GET_ITEM_SIZE  = "getitemsize";
        public const string GET_ITEM_COUNT = "getitemcount";
        public const string GET_ITEM_INFO  = "getiteminfo";

        /// <summary>
        /// Stored as text. It is the same number as INTRADE_CUR_TAB.Secutity, 129, so compare it
        /// with string forms of that value.
        /// </summary>
        public const string BID_ASK_SECURITY_BISINESSTYP = "129"; //根据 Business Type 判断是否需要请求报价行情

        public const string INTERACT_REQUEST = "interact_request";
        public const string ON_USER_CHANGE_CODE = "on_user_change_code";

        public const string INTRADE_TYPE_CHECKSTATUS = "checkstatus"; //提示框-存在相同委托
        public const string INTRADE_TYPE_SIMPLE = "simple"; //简易界面的卖出证券b2b部分接口

        //交易行
        public const string DXCL = "dxcl"; //大额处理
        public const string YZZZ = "yzzz"; //异常止损
        public const string CJTS = "cjts"; //成交推送
        public const string WTSUCCESS = "wtsuccess"; //点击交易按钮，委托成功返回

        public const string TABCHANGE = "tabchange";

        /// <summary>
        /// The four refresh commands after a restart differ only in their two-letter prefix, each
        /// followed by update.
        /// </summary>
        public const string POSITION_UPDATE = "ccupdate"; //9T交易重启后持仓刷新
        public const string COMMISSION_UPDATE = "wtupdate"; //9T交易重启后委托刷新
        public const string DEAL_UPDATE = "cjupdate"; //9T交易重启后成交刷新
        public const string MONEY_UPDATE = "zjupdate"; //9T交易重启后资金刷新

        #endregion 
        #region XDMini模式
        /** 【交易】提供进入Mini界面命令实现方法，开通后，运行交易界面后会首先进入xdMini界面  */
        /** 【交易】启动XD或Mini处理命令，可取值#MODE_START#、#MODE_CLOSE #、 #MODE_LOCK#、#MODE_UNLOCK# */
        public const string MODE_START = "start";
        /// <summary>
        /// These are the text forms of the same four modes that IntradeMode numbers 1 to 4.
        /// MODE_NONE has no string here.
        /// </summary>
        public const string MODE_CLOSE = "close";
        public const string MODE_LOCK = "lock";
        public const string MODE_UNLOCK = "unlock";
        #endregion

        #region 服务号登录
        /// <summary>
        /// A pair of commands: one fetches service-number login info, the other triggers that
        /// login.
        /// </summary>
        public const string GetServiceNumberLoginInfo = "get_service_number_login_info";
        public const string CallServiceNumberLogin = "call_service_number_login";
        #endregion

        #region CopyData发送
        /// <summary>
        /// Zero is the value that stands for a failed copy-data send.
        /// </summary>
        public const int COPYDATA_SEND_ERROR = 0;
        /// <summary>
        /// Held as text rather than as a number, so it goes into messages exactly as written.
        /// </summary>
        public const string COPYDATA_DATETIME_ID = "12289";
        #endregion

        #region 持仓代码列表
        /// <summary>
        /// The three code-list keys differ only by a trailing 2 or 3.
        /// </summary>
        public const string Codelist = "xd_cc_codelist";
        public const string Codelist2 = "xd_cc_codelist2";
        public const string Codelist3 = "xd_cc_codelist3";
        #endregion

        #region 价格线
        /// <summary>
        /// Price-line sides are strings, "1" for bid and "2" for ask, not numbers.
        /// </summary>
        public const string PRICE_LINE_BID = "1";
        public const string PRICE_LINE_ASK = "2";
        #endregion

    }
}
