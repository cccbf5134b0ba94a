/*
 * Maps indicator error codes to a message and to a coarse error type. Messages come from a JSON
 * file under res\IndicatorErrorMsg in the application folder. They are loaded into a static
 * dictionary when GetErrorMsg finds it empty. The type depends only on the numeric range of the
 * code.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using System;
using Weldalio.Util;

namespace Weldalio.Sdk.ScriptParser
{
    public class IndicatorErrorCodeParser
    {
        private static void InitDicData()
        {
            var errorJsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"res\IndicatorErrorMsg\errormsg.json");
            if (!File.Exists(errorJsonPath))
            {
                return;
            }
            string strJson = File.ReadAllText(errorJsonPath);
            JToken errorMsgJsonObject = JToken.Parse(strJson);
            // Expects a Data array of objects with ErrCode and ErrMsg. TryAdd keeps the first
            // message when a code repeats.
            if (!string.IsNullOrEmpty(errorMsgJsonObject["Data"].ToString()))
            {
                foreach (var item in errorMsgJsonObject["Data"])
                {
                    string key = item["ErrCode"].ToString();
                    _dicErrorMessage.TryAdd(key, item["ErrMsg"].ToString());
                }
            }

        }

        public static string GetErrorMsg(string errorCode)
        {
            // A missing or empty file leaves the dictionary empty, so every later call tries to
            // load it again.
            if (_dicErrorMessage.Count < 1)
            {
                InitDicData();
            }
            if(!_dicErrorMessage.TryGetValue(errorCode, out string errMsg))
            {
                return String.Empty;
            }

            return errMsg;
        }

        public static string GetErrorType(string errorCode)
        {
            if (int.TryParse(errorCode, out int intErrorCode))
            {
                // For example, "2500" falls in the parse range, while 0, negatives and 6000 or
                // more give the undefined type. A non-numeric code returns an empty string.
                return intErrorCode switch
                {
                    > 0 and < 2000 => @"[语法错误]",
                    >= 2000 and < 4000 => @"[解析错误]",
                    >= 4000 and < 6000 => @"[计算错误]",
                    _ => @"[未定义]",
                };
            }
            return string.Empty;
        }

        private static Dictionary<string, string> _dicErrorMessage = new Dictionary<string, string>();
    }
}
