/*
 * Runs user-written Python indicator formulas against cached candle data. Before execution,
 * PreProcessing scans the script and collects extra quote field ids requested through get_by_id(
 * and get( calls, adding them to the request list. It also makes sure a coding declaration heads
 * the script and rewrites two shorthand phrases into Python. CalcPlotData passes all cached
 * candles, with their begin and end indices, to CalculateDataByFormula, which hands them to
 * ExecutePythonFormula. A main indicator merges its value range into the shared candle price range
 * so both fit on one axis.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.DrawLineLib;
using Newtonsoft.Json;
using System.Linq;
using System.Text.RegularExpressions;

namespace Weldalio.DataVisualization
{
    public class CandlePythonFormulaDataHandler : CandleFormulaDataHandler
    {
        /// <summary>
        /// Set once by the constructor; it decides both what IsMainDicator reports and how Y ranges
        /// are applied.
        /// </summary>
        private bool _isMainIndicator;

        public CandlePythonFormulaDataHandler(ICandleInnerDataProvider candleDataHandler, string packKey, string packName, string parserUniqueName, bool isMain=false) 
            : base(candleDataHandler, packKey, packName, parserUniqueName, IndicatorLanguageType.Python)
        {
            _isMainIndicator = isMain;
        }

        public override bool IsMainDicator()
        {
            return _isMainIndicator;
        }
        protected override void HandleYAxisRange(double min, double max)
        {
            // A main indicator widens the candle handler's stored price range: prices from 10 to
            // 20 with indicator values from 8 to 18 give 8 to 20, and the stored min and max keep
            // the widened values.
            if (_isMainIndicator)
            {
                // Math.Max and Math.Min return NaN for a NaN argument, so NaN bounds are ignored
                // to keep the shared price range numeric.
                if(double.IsNaN(min) || double.IsNaN(max))
                {
                    return;
                }
                _candleDataHandler.maxPrice = Math.Max(max, _candleDataHandler.maxPrice);
                _candleDataHandler.minPrice = Math.Min(min, _candleDataHandler.minPrice);

                base.HandleYAxisRange(_candleDataHandler.minPrice, _candleDataHandler.maxPrice);
            }
            else
            {
                base.HandleYAxisRange(min, max);
            }
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            int beginIndex, endIndex;
            var tmpData = _candleDataHandler.GetAllCandleCacheData(out beginIndex, out endIndex);
            CalculateDataByFormula(PackName, calSecurity, tmpData, beginIndex, endIndex, pythonCode, false, isPush);
        }

        #region 前处理
        public override string PreProcessing(string pythonCode, List<Weldalio.Core.QuoteField> req_fields, bool isMyLanguageSyntax, string paramStr, string extraYAxisParams, bool isPush)
        {
            HashSet<int> postSubscribefids = new HashSet<int>();

            try
            {
                // Counts the lines this call inserts ahead of the user's script.
                _preAddLineNumber = 0;

                // CRLF and LF both split lines, so each line's match is seen.
                List<string> line_list = pythonCode.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();

                bool isCodingLine = false;
                // A line containing "#coding=" is only noted and not scanned further.
                foreach (string line in line_list)
                {
                    // 判断是否添加 coding代码
                    if (line.IndexOf("#coding=") >= 0)
                    {
                        isCodingLine = true;
                        continue;
                    }

                    // 解析 get_by_id相关操作
                    int lineIndex = line.IndexOf("get_by_id(");
                    if (lineIndex >= 0)
                    {
                        int indexIndex = line.IndexOf(",", lineIndex);
                        // Takes the text between "get_by_id(" (10 characters) and the next comma
                        // as a numeric field id; a line without a comma, or a non-number, is
                        // skipped.
                        if (indexIndex < lineIndex + 10)
                        {
                            continue;
                        }
                        string fidStr = line.Substring(lineIndex + 10, indexIndex - (lineIndex + 10));
                        int fidValue;
                        if (int.TryParse(fidStr, out fidValue))
                        {
                            postSubscribefids.Add(fidValue);
                        }
                        // A get_by_id( line skips the get( check below.
                        continue;
                    }

                    // 解析 get相关操作
                    int getindex = line.IndexOf("get(");
                    if (getindex >= 0)
                    {
                        int columnIndex = line.IndexOf(",", getindex);
                        if (columnIndex < getindex + 6)
                        {
                            continue;
                        }
                        // Skips "get(" plus one more character and drops one character before the
                        // comma, so get("close", 1) yields close; the check above keeps the length
                        // from going negative.
                        string fieldStr = line.Substring(getindex + 5, columnIndex - (getindex + 6));
                        // The name is mapped to a field id; 0 means no match and adds nothing.
                        uint fid = FormulaInstance.get_instance().GetId(fieldStr);
                        if (fid > 0)
                        {
                            postSubscribefids.Add(Convert.ToInt32(fid));
                        }
                    }
                }

                // 添加订阅
                foreach (var fid in postSubscribefids)
                {
                    // Each id is requested only once because the set removes duplicates.
                    req_fields.Add(new Weldalio.Core.QuoteField((uint)fid, "", Weldalio.Core.FieldDataType.String_UTF8, Weldalio.Core.TradeClass.QUAMEVIK));
                }

                // The coding line is prepended only when the script lacks one, and the
                // inserted-line count goes up by one.
                if (!isCodingLine)
                {
                    pythonCode = "#coding=utf-8\r\n" + pythonCode;
                    _preAddLineNumber += 1;
                }

                // Two shorthand phrases are rewritten: the loop phrase becomes a for loop over
                // total, and the K-line drawing phrase becomes draw.kline.
                pythonCode = pythonCode.Replace("循环全部K线:", "for i in range(0, total):");
                Regex regex = new Regex("画K线");
                pythonCode = regex.Replace(pythonCode, "draw.kline");
                
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the script is returned with whatever changes
                // were made before the exception; fields already added stay in req_fields.
                LoggerAi.Error($"{GetType()} PreProcessing Exception {ex}");
            }

            return pythonCode;
        }
        #endregion

        public override void CalculateDataByFormula(string packName,Core.Security security, SortedDictionary<DateTime, Dictionary<Core.Field, Core.FieldValue>> data, int beginIndex, int endIndex, string pyCode, bool isMyLanguageSyntax, bool isPush)
        {
            ExecutePythonFormula(packName,security, data, beginIndex, endIndex, pyCode, isMyLanguageSyntax, isPush);
        }
    }
}
