/*
 * Declares the native entry points of the script parser library and the managed callbacks that the
 * library calls. Most entry points take a handle from CreateParserInstance, which is later passed
 * to DeleteParserInstance. Buffers that the library returns together with a length are released
 * through DeletePtrVal. The static constructor registers two process-wide callbacks, logging and
 * trade-day lookup, before any member of the class is first used. Their delegates are kept in
 * static readonly fields so the GC keeps them reachable while native code holds the function
 * pointers.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using Weldalio.Interface;
using System.Text.Json.Nodes;
using Weldalio.Util;

namespace Weldalio.Sdk.Indicator
{
    public class MyScriptParserDllImport
    {
        /// <summary>
        /// Every DllImport here loads from this one library and uses the Cdecl calling convention.
        /// </summary>
        private const string ScriptDllName = "lib_weldalio_parser.dll";

        /// <summary>
        /// Kept in a static field so the delegate passed to set_logger_handler stays reachable for
        /// the life of the process.
        /// </summary>
        private static readonly PrintParserLogDelegate s_printParser_LoggerHandler;

        /// <summary>
        /// Kept in a static field for the same reason as the logger delegate, because
        /// set_get_trade_dates_callback stores the pointer.
        /// </summary>
        private static readonly GetTradeDayRespDelegate s_getTradeDayRespDelegate;

        /// <summary>
        /// Keyed as code + "_" + market and read by GetTradeDayResp; nothing in this class writes
        /// to it.
        /// </summary>
        public static ConcurrentDictionary<string, string> ConcurrentTradeDayDic = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Sets one column value on the row identified by the key pk.
        /// </summary>
        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_column_data")]
        public static extern void SetDataSourceCpp(nint parserHandle, long pk, int columnName, double value);

        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_row_data")]
        public static extern void AddRowCpp(nint parserHandle, nint rowData, uint dataLen);

        /// <summary>
        /// Returns a pointer to a native result, and writes the result's length into respLength.
        /// </summary>
        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "exec_parser_cal")]
        public static extern nint ExecCalc(nint parserHandle, int index, bool isEnableNoticeCallback, ref UInt32 respLength);

        /// <summary>
        /// Takes three buffers, each given as a pointer plus a separate length, and writes the
        /// answer's length into length. IndicatorHelper reads a length of 0 as "no answer".
        /// </summary>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_pre_parse_res")]
        public static extern nint GetPreParserValueCpp(nint parserHandle, IntPtr script, IntPtr paramsStr, IntPtr lineStyleStr, uint scriptLength, uint paramLength, uint lineStyleLength, ref uint length);

        /// <summary>
        /// IndicatorHelper passes this the result buffers from get_pre_parse_res and get_shapes,
        /// not a parser instance, despite the parameter's name.
        /// </summary>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "release_ptr_val")]
        public static extern void DeletePtrVal(nint parserHandle);

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "create_instance")]
        public static extern nint CreateParserInstance();

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "delete_instance")]
        public static extern void DeleteParserInstance(nint parserHandle);

        /// <summary>
        /// IndicatorHelper calls this only after get_pre_parse_res has run on the same handle.
        /// </summary>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_shapes")]
        public static extern nint GetShapesCpp(nint parserHandle, ref uint length);

        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "clear_data")]
        public static extern void ClearDataSourceCpp(nint parserHandle);

        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_row_num")]
        public static extern int GetRowsCountCpp(nint parserHandle);

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_data_by_col_row")]
        public static extern double GetDataSourceCpp(nint parserHandle, int rowIndex, int colName);
                
        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_data_arr")]
        public static extern nint GetDataArrayCpp(nint parserHandle, int field, int index, int n, ref UInt32 respLength);

        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_current_row_index")]
        public static extern int GetRowIndex(nint parserHandle, long key);

        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_field_val_by_index")]
        public static extern double GetValueCpp(nint parserHandle, int field, int calculatedIndex);

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "get_parser_variable_fields")]
        public static extern nint GetAllVariableFieldIdList(nint parserHandle, ref UInt32 respLength);

        /// <summary>
        /// Passes four strings as pointers. Their lengths follow in the same order: code, market,
        /// variety display name, time zone.
        /// </summary>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_indicator_extra_info")]
        public static extern void SetSecurityInfoCpp(nint parserHandle, int periodRealId, nint code, nint market, nint varietyDispalyName, nint timezoneStr, uint codeLength, uint marketLength, uint varietyDisplayNameLength, uint timezonLength);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CheckIsInTradeTimeDelegate(long currTime, string marketStr, string codeStr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate double GetExtraDataDelegate(string fieldName, string marketStr, string codeStr);

        /// <summary>
        /// 设置交易时间回调函数
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_get_trade_time_callback")]
        private static extern int SetIsInTradeTimeCallback(nint parserHandle, CheckIsInTradeTimeDelegate func);

        /// <summary>
        /// The delegate is handed straight to native code and is not stored here. The caller must
        /// keep func reachable for as long as the parser handle may call it.
        /// </summary>
        public static void SetTradeTimeCallback(nint parserHandle, CheckIsInTradeTimeDelegate func)
        {
            SetIsInTradeTimeCallback(parserHandle, func);
        }

        /// <summary>
        /// 设置期权附加字段回调函数
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        [DllImport(ScriptDllName , CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_get_extra_data_callback")]
        private static extern int SetGetExtraDataCallback(nint parserHandle, GetExtraDataDelegate func);

        /// <summary>
        /// Same rule as SetTradeTimeCallback: the caller keeps func alive while the handle can use
        /// it.
        /// </summary>
        public static void SetExtraCallback(nint parserHandle, GetExtraDataDelegate func)
        {
            SetGetExtraDataCallback(parserHandle, func);
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void PrintParserLogDelegate(int logLevel, string errMsg, long parserUuid);

        /// <summary>
        /// Takes no parser handle, so the logger and its level apply to every parser instance.
        /// </summary>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_logger_handler")]
        private static extern int SetPrintParserLoggerHandler(PrintParserLogDelegate func, int logLevel);

        /// <summary>
        /// Also process-wide: one trade-day callback serves every parser instance.
        /// </summary>
        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = false, EntryPoint = "set_get_trade_dates_callback")]
        private static extern void SetGetTradeDayRespCallback(GetTradeDayRespDelegate func);

        /// <summary>
        /// The callback returns the trade-day text and reports its length through respLength.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate string GetTradeDayRespDelegate(string marketStr, string  codeStr, string startDateStr, string endDateStr, ref int respLength);
        
        /// <summary>
        /// The delegate fields are assigned before registration, so the library receives pointers
        /// to delegates held in static fields. The level is Debug when the quote log has debug
        /// logging enabled, and Error otherwise.
        /// </summary>
        static MyScriptParserDllImport()
        {
            s_printParser_LoggerHandler = PrintParserLoggerMylanguage;
            s_getTradeDayRespDelegate = GetTradeDayResp;
            if (LogHelper.Quote.EnableDebugLog)
            {
                SetParserLoggerCallback((int)LogLevelEnumJob.Debug);
            }
            else
            {
                SetParserLoggerCallback((int)LogLevelEnumJob.Error);
            }
            SetGetTradeDayRespCallback();
        }

        /// <summary>
        /// Can be called again to change the native log level; it reuses the same stored delegate
        /// each time.
        /// </summary>
        public static void SetParserLoggerCallback(int logLevel)
        {
            SetPrintParserLoggerHandler(s_printParser_LoggerHandler, logLevel);
        }

        internal static void SetGetTradeDayRespCallback()
        {
            SetGetTradeDayRespCallback(s_getTradeDayRespDelegate);
        }

        /// <summary>
        /// Writes every native message to the quote log's error channel with a fixed prefix,
        /// whatever logLevel is.
        /// </summary>
        public static void PrintParserLoggerMylanguage(int logLevel, string errMsg, long parserUuid)
        {
            LogHelper.Quote.LogError("SDK Parser Log:" + errMsg);
        }

        /// <summary>
        /// Looks up the cache by code + "_" + market, for example code "600000" and market "SH"
        /// give the key "600000_SH". The start and end dates do not affect the lookup. respLength
        /// is the UTF-8 byte count, not the character count. A miss returns an empty string with
        /// length 0.
        /// </summary>
        public static string GetTradeDayResp(string marketStr, string codeStr, string startDate, string endDate, ref int respLength)
        {
            if (ConcurrentTradeDayDic.ContainsKey(codeStr + "_" + marketStr))
            {
                respLength = System.Text.Encoding.UTF8.GetBytes(ConcurrentTradeDayDic[codeStr + "_" + marketStr]).Length;
                return ConcurrentTradeDayDic[codeStr + "_" + marketStr];
            }
            respLength = 0;
            return string.Empty;
        }
    }
}
