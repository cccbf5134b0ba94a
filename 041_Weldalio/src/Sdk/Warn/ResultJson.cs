/*
 * Copies each ResultData item field by field into a ResultJsonData entry, in list order, and
 * stamps the container with today's date and a comma-separated mode string built from
 * WarnManager's current mode settings; the parameterless constructor leaves data empty and del and
 * mode as empty strings.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk.Warn
{
    public class ResultJson
    {
        public List<ResultJsonData> data = new();
        public string del = string.Empty;
        public string mode = string.Empty; // 提示方式 推送消息,弹出提示框,语音提示,站内信,警示铃,短信

        public ResultJson(List<ResultData> WarnesultDataList)
        {
            // DateTime.Today has a midnight time part, and ToString uses the current culture's
            // format, so this text varies with the machine's culture.
            del = DateTime.Today.ToString();

            // Six comma-separated entries in fixed order: the mapped texts for Always, MessageTip
            // and Voice, then the literals 1 and alert, then Phone; each mode passes through
            // Last_WarnModeMap and then WarnModeJsonMap.
            mode = WarnManager.WarnModeJsonMap[WarnManager.Last_WarnModeMap[WarnMode.Always]] + "," + WarnManager.WarnModeJsonMap[WarnManager.Last_WarnModeMap[WarnMode.MessageTip]] + "," + WarnManager.WarnModeJsonMap[WarnManager.Last_WarnModeMap[WarnMode.Voice]] + ",1,alert," + WarnManager.WarnModeJsonMap[WarnManager.Last_WarnModeMap[WarnMode.Phone]];

            foreach (var item in WarnesultDataList)
            {
                var Result = new ResultJsonData();
                Result.ReusltName = item.ReusltName;
                Result.ResultType = item.ResultType;
                Result.comment = item.comment;
                Result.ResultValue = item.ResultValue;
                Result.StrTime = item.StrTime;
                Result.StockName = item.StockName;
                Result.Stockmarket = item.Stockmarket;
                Result.StockCode = item.StockCode;
                data.Add(Result);
            }
        }

        public ResultJson()
        {
        }
    }

    public class ResultJsonData
    {
        public string ReusltName = string.Empty;
        public string ResultType = string.Empty;
        public string comment = string.Empty;
        public string ResultValue = string.Empty;
        public string StrTime = string.Empty;
        public string StockName = string.Empty;
        public string Stockmarket = string.Empty;
        public string StockCode = string.Empty;
    }
}
