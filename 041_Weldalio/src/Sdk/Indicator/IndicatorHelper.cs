/*
 * Asks the native script parser what a script contains, using the script text and its parameter
 * JSON. GetNoticeFunctionModels pre-parses the script and then reads the shape list from the same
 * parser instance. It turns each notice shape into a NoticeFunctionModel. IsPreParseContains also
 * pre-parses, but it reads one named boolean flag from the pre-parse answer, and
 * IsContainsNoticeFuction uses it for the notice flag. Each call creates its own parser instance
 * and deletes it in a finally block, so no native parser state carries over from one call to the
 * next.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Text.Json;
using Weldalio.Util;
using System.Text.Json.Nodes;
using Weldalio.Interface;
using Jalsavan.Sdk;
using Weldalio.Sdk.Indicator;

namespace Weldalio.Sdk.Indicator
{
    /// <summary>
    /// 指标工具类
    /// </summary>
    public class IndicatorHelper
    {
        /// <summary>
        /// 得到提示函数信息列表
        /// </summary>
        /// <param name="sourceCode"></param>
        /// <param name="paramJson"></param>
        /// <returns></returns>
        public static List<NoticeFunctionModel> GetNoticeFunctionModels(string sourceCode, string paramJson)
        {
            // The empty list is the answer for every "nothing found" case, so callers never get
            // null.
            List<NoticeFunctionModel> noticemodelList = new List<NoticeFunctionModel>();

            // A native answer of the literal text "null" is treated the same as an empty answer.
            string jsonString = GetShapeJsonString(sourceCode, paramJson);
            if (string.IsNullOrEmpty(jsonString) || jsonString == "null")
            {
                return noticemodelList;
            }
            Newtonsoft.Json.Linq.JArray? shapeArray = JsonHelper.GetJArrayByString(jsonString);

            if (shapeArray == null)
            {
                return noticemodelList;
            }
            foreach (Newtonsoft.Json.Linq.JToken? node in shapeArray)
            {
                if (node == null)
                {
                    continue;
                }
                // Shapes of any other kind are ignored; only entries whose ShapeName is exactly
                // "NoticeShape" can become models.
                string? shapeName = node["ShapeName"]?.ToString();
                if (shapeName != "NoticeShape")
                {
                    continue;
                }
                NoticeFunctionModel noticeModel = new NoticeFunctionModel();
                string? noticeId = node["Field1Id"]?.ToString();
                string? noticelistFormula = node["Field1Text"]?.ToString();
                string? noticeMessage = node["NoticeMessage"]?.ToString();
                string? noticelineNumber = node["NoticeLineNumber"]?.ToString();
                noticeModel.Id = noticeId;
                noticeModel.Formula = noticelistFormula;
                noticeModel.Name = noticeMessage;
                // An entry is kept only when NoticeLineNumber parses as an int. For example "12"
                // gives LineNumber 12, while a missing value or "abc" drops the entry even though
                // its other fields were read.
                if (int.TryParse(noticelineNumber, out var number))
                {
                    noticeModel.LineNumber = number;
                    noticemodelList.Add(noticeModel);
                }
            }
            return noticemodelList;

        }

        /// <summary>
        /// The shapes can only be read after get_pre_parse_res has run on the same handle, so the
        /// pre-parse is done first and its own result is thrown away. Returns an empty string when
        /// either native call reports a length of 0.
        /// </summary>
        private static string GetShapeJsonString(string sourceCode, string paramJson)
        {
            string shapesJsonString = string.Empty;
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = MyScriptParserDllImport.CreateParserInstance();
                var sourceGcHandle = StringHelperClass.GetStrGCHandleWithLenUInt(sourceCode, out uint sourceData);
                var paramGcHandle = StringHelperClass.GetStrGCHandleWithLenUInt(paramJson, out uint paramData);
                var styleGcHandle = StringHelperClass.GetStrGCHandleWithLenUInt("", out uint styleData);
                UInt32 length = 0;
                // The line-style argument is an empty string. Each buffer's length is passed
                // separately, next to its pointer.
                var resultValue = MyScriptParserDllImport.GetPreParserValueCpp(handle, sourceGcHandle.AddrOfPinnedObject(), paramGcHandle.AddrOfPinnedObject(), styleGcHandle.AddrOfPinnedObject(), sourceData, paramData, styleData, ref length);
                // The pinned strings are released once the call has returned.
                sourceGcHandle.Free();
                paramGcHandle.Free();
                styleGcHandle.Free();
                if (length == 0)
                {
                    return shapesJsonString;
                }
                // This caller does not need the pre-parse text, so it is released before the
                // shapes are requested.
                MyScriptParserDllImport.DeletePtrVal(resultValue);
                UInt32 shapeLength = 0;
                var shapeValue = MyScriptParserDllImport.GetShapesCpp(handle, ref shapeLength);
                if (shapeLength == 0)
                {
                    return shapesJsonString;
                }
                // The native buffer is copied into a managed string before DeletePtrVal releases
                // it.
                string shapeJson = StringHelperClass.GetStrFromHandle(shapeValue, (int)shapeLength);
                MyScriptParserDllImport.DeletePtrVal(shapeValue);
                shapesJsonString = shapeJson;
            }
            finally
            {
                // Runs on every exit path, including the early returns and exceptions, so the
                // instance created above is always deleted.
                MyScriptParserDllImport.DeleteParserInstance(handle);
            }
            return shapesJsonString;
        }

        /// <summary>
        /// Pre-parses the script and reads one flag of the pre-parse's answer (IsContainsTradeFunction,
        /// IsContainsNoticeFunction, ...). isMatched tells whether the answer held the flag at all; the flag's
        /// value is returned, false when there is none.
        /// </summary>
        public static bool IsPreParseContains(string sourceCode, string paramJson, string flagName, ref bool isMatched)
        {
            // Reset first, so an empty answer or an exception leaves the caller seeing "no match".
            isMatched = false;
            bool flagValue = false;
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = MyScriptParserDllImport.CreateParserInstance();
                var sourceGcHandle = StringHelperClass.GetStrGCHandleWithLenUInt(sourceCode, out uint sourceData);
                var paramGcHandle = StringHelperClass.GetStrGCHandleWithLenUInt(paramJson, out uint paramData);
                var styleGcHandle = StringHelperClass.GetStrGCHandleWithLenUInt("", out uint styleData);
                UInt32 length = 0;
                var resultValue = MyScriptParserDllImport.GetPreParserValueCpp(handle, sourceGcHandle.AddrOfPinnedObject(), paramGcHandle.AddrOfPinnedObject(), styleGcHandle.AddrOfPinnedObject(), sourceData, paramData, styleData, ref length);
                sourceGcHandle.Free();
                paramGcHandle.Free();
                styleGcHandle.Free();
                if (length == 0)
                {
                    return false;
                }
                // The pre-parse answer is read as a JSON object whose properties are the flags.
                Newtonsoft.Json.Linq.JObject? respJson = JsonHelper.GetJObjectByString(StringHelperClass.GetStrFromHandle(resultValue, (int)length));
                MyScriptParserDllImport.DeletePtrVal(resultValue);
                // A flag counts as matched only if the key exists and its text parses as a bool.
                // For example {"IsContainsNoticeFunction": true} gives isMatched true and a result
                // of true. A missing key, or a value such as 1, gives isMatched false and a result
                // of false.
                isMatched = respJson?[flagName] != null && bool.TryParse(respJson[flagName].ToString(), out flagValue);
            }
            finally
            {
                MyScriptParserDllImport.DeleteParserInstance(handle);
            }
            return flagValue;
        }

        /// <summary>
        /// 是否包含提示函数
        /// </summary>
        /// <param name="sourceCode"></param>
        /// <param name="paramJson"></param>
        /// <returns></returns>
        public static bool IsContainsNoticeFuction(string sourceCode, string paramJson)
        {
            // The match flag is dropped here, so a script whose answer lacks the flag reads the
            // same as one where the flag is false.
            bool isMatched = false;
            return IsPreParseContains(sourceCode, paramJson, "IsContainsNoticeFunction", ref isMatched);
        }
    }
}
