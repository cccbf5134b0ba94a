/*
 * Declares the managed bindings to a native parser library and wraps its two callback
 * registrations. Every entry point takes a uniqueName string that picks which native parser
 * instance the call acts on. Strings go out as UTF-16 because every import sets CharSet.Unicode,
 * and all calls use the Cdecl convention. Calls that return IntPtr hand back unmanaged memory that
 * the caller must read through marshaling. The delegates passed as callbacks are held in static
 * fields, so the native side keeps a valid function pointer.
 */
using System;
using System.Runtime.InteropServices;
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;

namespace Weldalio.DataVisualization
{
    public class MyScriptParserDllImport
    {
        /// <summary>
        /// The bare file name is resolved by the loader's search order; a missing library raises
        /// DllNotFoundException on the first call, not when the class loads.
        /// </summary>
        private const string ScriptDllName = "lib_weldalio_parser.dll";

        //myscript添加自变量及各值集合
        [DllImport(ScriptDllName, EntryPoint = "set_column_data", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetDataSourceCpp(string uniqueName, long pk, int columnName, double value);

        /// <summary>
        /// Takes a raw pointer and a byte count; the memory behind the pointer must stay valid and
        /// unmoved for the whole call.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "set_row_data_pb", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void AddRowDataPb(string uniqueName, IntPtr pbData,int length);

        /// <summary>
        /// Sends one row as a single string rather than as a pointer and length.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "set_row_data", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void AddRowCpp(string uniqueName, string rowData);

        //跑脚本，传入参数指示跑表达式还是预计算
        [DllImport(ScriptDllName, EntryPoint = "exec_parser_cal", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ExecCalc(string uniqueName, int index, bool isPreParseCalculate = false);
        
        //针对pro的预计算
        [DllImport(ScriptDllName, EntryPoint = "get_pre_parse_res", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetPreParserValueCpp(string uniqueName, string script, string paramsStr, string lineStyleStr);

        /// <summary>
        /// Takes a pointer back to the native side, matching the IntPtr results of the other
        /// imports.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "release_ptr_val", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeletePtrVal(IntPtr intPtr);

        /// <summary>
        /// Registers a parser under the given name; the other calls pass this same name to reach
        /// it.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "create_instance", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CreateParserInstance(string uniqueName);


        [DllImport(ScriptDllName, EntryPoint = "delete_instance", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteParserInstance(string uniqueName);

        [DllImport(ScriptDllName, EntryPoint = "get_shapes", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetShapesCpp(string uniqueName);

        [DllImport(ScriptDllName, EntryPoint = "clear_data", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ClearDataSourceCpp(string uniqueName);//clear

        [DllImport(ScriptDllName, EntryPoint = "get_row_num", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetRowsCountCpp(string uniqueName);
        
        /// <summary>
        /// Returns a double directly, so no pointer needs releasing afterwards.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "get_data_by_col_row", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double GetDataSourceCpp(string uniqueName, int rowIndex, int colName);//get

        [DllImport(ScriptDllName, EntryPoint = "get_data_arr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetDataArrayCpp(string uniqueName, int field, int index, int n);

        /// <summary>
        /// Takes a 64-bit key, like the pk argument of set_column_data, and returns an int row
        /// index.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "get_current_row_index", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetRowIndex(string uniqueName, long key);

        [DllImport(ScriptDllName, EntryPoint = "get_field_val_by_index", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double GetValueCpp(string uniqueName, int field, int calculatedIndex);

        [DllImport(ScriptDllName, EntryPoint = "get_parser_variable_fields", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetAllVariableFieldIdList(string uniqueName);

        [DllImport(ScriptDllName, EntryPoint = "set_market_security_info", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetSecurityInfoCpp(string uniqueName, int periodRealId, string code, string market);
        
        /// <summary>
        /// Cdecl here must match the convention the native side uses when it calls back, or the
        /// stack is unbalanced.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CheckIsInTradeTimeDelegate(long currTime, string marketStr, string codeStr);

        /// <summary>
        /// Private, so outside code registers this callback only through SetTradeTimeCallback.
        /// </summary>
        [DllImport(ScriptDllName, EntryPoint = "set_get_trade_time_callback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SetIsInTradeTimeCallback(string uniqueName, CheckIsInTradeTimeDelegate func);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double GetExtraDataDelegate(string fieldName, string marketStr, string codeStr);

        [DllImport(ScriptDllName, EntryPoint = "set_get_extra_data_callback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SetGetExtraDataCallback(string uniqueName, GetExtraDataDelegate func);

        /// <summary>
        /// Static readonly fields keep the delegate alive for the life of the program; a delegate
        /// created inline for the call could be garbage collected while native code still held its
        /// pointer.
        /// </summary>
        private static readonly GetExtraDataDelegate _getExtraDataDelegate = CandleFormulaDataHandler.GetExtraData;
        private static readonly CheckIsInTradeTimeDelegate _checkIsInTradeTimeDelegate = CandleFormulaDataHandler.GetIsInTradeTime;
        /// <summary>
        /// Registers the stored extra-data delegate for one parser instance and discards the int
        /// the native call returns.
        /// </summary>
        internal static void SetExtraCallback(string uniqueName)
        {
            SetGetExtraDataCallback(uniqueName, _getExtraDataDelegate);
        }

        /// <summary>
        /// Same as SetExtraCallback but for the trade-time check delegate.
        /// </summary>
        internal static void SetTradeTimeCallback(string uniqueName)
        {
            SetIsInTradeTimeCallback(uniqueName, _checkIsInTradeTimeDelegate);
        }
    }
}
