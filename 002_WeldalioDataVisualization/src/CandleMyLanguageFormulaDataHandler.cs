/*
 * Runs indicator formulas written in MyLanguage on the cached candles. PreProcessing first appends
 * any extra Y-axis parameters to the script. It then asks the native script parser what the script
 * needs: how many extra bars, which extra K-line fields, and which realtime quote or IwencaiField
 * values. The answers go into inherited members (ExtraRequestCount, AdditionFieldList, the two
 * realtime dictionaries and IsNeedRequestOtherData). CalcPlotData passes all cached candles and
 * the script to the shared formula executor, and a main indicator also widens the candle chart's
 * own price range.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ScriptParser;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public class CandleMyLanguageFormulaDataHandler : CandleFormulaDataHandler
    {
        /// <summary>
        /// Set once in the constructor. It decides whether HandleYAxisRange merges the indicator
        /// range into the candle price range.
        /// </summary>
        private bool _isMainIndicator;

        /// <summary>
        /// Last script whose preparse succeeded outside test mode, so an identical script is not
        /// sent to the parser again. Failing scripts never get stored here and are parsed again on
        /// every call.
        /// </summary>
        private string _lastPreParserCode = string.Empty;

        /// <summary>
        /// Error titles already reported, so each distinct error is reported once. Because an add
        /// is allowed while the count is at most 100, reporting stops after 101 entries.
        /// </summary>
        private List<string> listHasSendMsg = new List<string>();

        public CandleMyLanguageFormulaDataHandler(ICandleInnerDataProvider candleDataHandler, string packKey, string packName, string parserUniqueName, bool isMain = false)
            : base(candleDataHandler, packKey, packName, parserUniqueName, IndicatorLanguageType.MyLanguage)
        {
            this._isMainIndicator = isMain;
        }

        public override bool IsMainDicator()
        {
            return _isMainIndicator;
        }

        protected override void HandleYAxisRange(double min, double max)
        {
            if (_isMainIndicator)
            {
                if (double.IsNaN(min) || double.IsNaN(max))
                {
                    return;
                }

                // Widens the range shared with the candle handler so both candles and indicator
                // fit. Example: candle range 10 to 12 and indicator range 9 to 11.5 give 9 to 12.
                // A NaN bound returns above, which leaves the range untouched and skips the base
                // call.
                this._candleDataHandler.maxPrice = Math.Max(max, this._candleDataHandler.maxPrice);
                this._candleDataHandler.minPrice = Math.Min(min, this._candleDataHandler.minPrice);

                base.HandleYAxisRange(this._candleDataHandler.minPrice, this._candleDataHandler.maxPrice);
            }
            else
            {
                base.HandleYAxisRange(min, max);
            }
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            var candleData = this._candleDataHandler.GetAllCandleCacheData(out int beginIndex, out int endIndex);

            this.CalculateDataByFormula(this.PackName, calSecurity, candleData, beginIndex, endIndex, this.pythonCode, true, isPush);
        }

        public override string PreProcessing(string pythonCode, List<QuoteField> req_fields, bool isMyLanguageSyntax, string paramStr, string extraYAxisParams, bool isPush)
        {
            var extraParams = string.Empty;
            if (TryComposeExtraYAxisParams(extraYAxisParams, out extraParams))
            {
                // Inserting at Length appends the composed parameters to the end of the script, so
                // the preparse below also sees them and the caller gets them back.
                pythonCode = pythonCode.Insert(pythonCode.Length, extraParams);
            }

            PreProcessMylanguage(pythonCode, isPush, paramStr, LineStyleStr);

            return pythonCode;
        }

        private void PreProcessMylanguage(string scriptCode, bool isPush, string paramStr, string lineStyleStr)
        {
            if (string.IsNullOrEmpty(scriptCode))
            {
                return;
            }

            if (this._lastPreParserCode == scriptCode)
            {
                return;
            }

            // In test mode, pushed updates skip the preparse, so a script under test is preparsed
            // only by a full calculation.
            if (IsTestMode && isPush) return;

            if (_candleDataHandler.curSecurity == null || _candleDataHandler.curSecurity.IsNull() || _candleDataHandler.curSecurity.IsBad()) return;

            var preparserResultStr = string.Empty;

            JToken root;
            string errCodeStr;

            try
            {
                // Test mode preparses against the tick period instead of the chart's period.
                var tempPeriod = IsTestMode ? Periods.tick.GetRealId() : this._candleDataHandler.KlinePeriod.GetRealId();

                // The parser instance named by FormulaParserUniqueName receives the security and
                // period before the preparse call, so the preparse works against them.
                MyScriptParserDllImport.SetSecurityInfoCpp(this.FormulaParserUniqueName, tempPeriod, (_candleDataHandler.curSecurity.Code).ToString(), (_candleDataHandler.curSecurity.Market).ToString());
            
                var ptrRes = MyScriptParserDllImport.GetPreParserValueCpp(this.FormulaParserUniqueName, scriptCode, paramStr, lineStyleStr);
                // The native string is copied into a managed string before DeletePtrVal frees it;
                // swapping the two steps would read freed memory.
                preparserResultStr = Marshal.PtrToStringUni(ptrRes);
                MyScriptParserDllImport.DeletePtrVal(ptrRes);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"预处理麦语言脚本时发生异常 [脚本长度:{scriptCode?.Length ?? 0}]: {ex.Message}");
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleMyLanguageFormulaDataHandler),
                    Business = "PreProcessMylanguage",
                }, ex);

                // Returning here keeps the field lists from the last successful preparse.
                return;
            }

            if (string.IsNullOrEmpty(preparserResultStr))
            {
                return;
            }

            // The parser answers with JSON. ErrCode "0" means success, and only then are
            // MaxPeriodCount, ExtraKLineFieldList and RealtimeFieldList read.
            root = JToken.Parse(preparserResultStr);
            errCodeStr = root["ErrCode"].ToString();

            if (errCodeStr != "0")
            {
                var errMsgStr = IndicatorErrorCodeParser.GetErrorMsg(errCodeStr);
                var errType = IndicatorErrorCodeParser.GetErrorType(errCodeStr);
                // The message reads: error type, then ExtraMsg, then the text for the code. The
                // error line is attached and then split off again, and the split line number is
                // discarded.
                errMsgStr = errType + root["ExtraMsg"] + errMsgStr;

                var errLineStr = root["ErrLine"].ToString();
                ScriptParserErrMsg.AddErrLineToErrMsg(ref errMsgStr, errLineStr);

                var tmpInt = 0;
                ScriptParserErrMsg.SplitErrMsgAndLine(ref errMsgStr, ref tmpInt);

                // The error becomes the title text, prefixed by the test indicator name in test
                // mode when one is set, and by the pack name otherwise.
                _emptyTitleText = (IsTestMode && !string.IsNullOrEmpty(TestModeIndicatorName) ? TestModeIndicatorName : this.PackName) + ":" + errMsgStr;

                if (IsTestMode)
                {
                    // In test mode the error is thrown to the caller. Otherwise it is shown only
                    // through the title and reported.
                    throw new Exception(errMsgStr);
                }
                else
                {
                    if (!listHasSendMsg.Contains(_emptyTitleText) && listHasSendMsg.Count <= 100)
                    {
                        listHasSendMsg.Add(_emptyTitleText);
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                        {
                            WidgetName = nameof(PreProcessMylanguage),
                            Business = this.PackName,
                        }, new Exception(errMsgStr));
                    }
                }

                return;
            }
            
            this._emptyTitleText = string.Empty;

            if (!IsTestMode)
            {
                this._lastPreParserCode = scriptCode;
            }

            // Taken from the parser's MaxPeriodCount.
            this.ExtraRequestCount = root["MaxPeriodCount"].ToString().ValueAsInt32();
            var extraKLineFieldList = root["ExtraKLineFieldList"].AsEnumerable();
            this.AdditionFieldList.Clear();
            foreach (var item in extraKLineFieldList)
            {
                // Each entry is a numeric field id resolved against the cash trade class;
                // duplicates are dropped.
                var extraQuoteField = DataModelConstants.GetQuoteField((uint)item.ToString().ValueAsInt32(), TradeClass.Cash);
                if (!this.AdditionFieldList.Contains(extraQuoteField))
                {
                    this.AdditionFieldList.Add(extraQuoteField);
                }
            }

            // Both realtime maps are rebuilt from scratch on each successful preparse.
            this.SecurityRealtimeDic.Clear();
            this.WencaiRealtimeDic.Clear();
            var realtimeFieldList = root["RealtimeFieldList"].AsEnumerable();
            foreach (var item in realtimeFieldList)
            {
                string realtimeField = item.ToString();
                if (string.IsNullOrEmpty(realtimeField))
                {
                    continue;
                }

                // An entry must have exactly three parts, and malformed entries are skipped. The
                // second part is the field to request. The third is the id the script uses and
                // becomes the dictionary key. The first part is not read.
                string[] splittedPart = realtimeField.Split(WeldalioSeperator.ParaListSeparator);
                if (splittedPart.Length != 3)
                {
                    continue;
                }

                var originalFieldId = (uint)splittedPart[2].ValueAsInt32();
                var ospecifiedFieldId = (uint)splittedPart[1].ValueAsInt32();

                // Ids listed in WENCAI_FIELD_STR_DIC are requested as IwencaiField by their UI
                // text, and all other ids as quote fields. A later entry with the same script id
                // overwrites an earlier one.
                if (WENCAI_FIELD_STR_DIC.ContainsKey(ospecifiedFieldId))
                {
                    string fieldName;
                    if (WENCAI_FIELD_STR_DIC.TryGetValue(ospecifiedFieldId, out fieldName))
                    {
                        var iwencaiField = IwencaiField.from_ui_text(fieldName);
                        if (!this.WencaiRealtimeDic.ContainsKey(this._candleDataHandler.curSecurity))
                        {
                            this.WencaiRealtimeDic.Add(this._candleDataHandler.curSecurity, new Dictionary<uint, IwencaiField>() { { originalFieldId, iwencaiField } });
                        }
                        else
                        {
                            this.WencaiRealtimeDic[this._candleDataHandler.curSecurity][originalFieldId] = iwencaiField;
                        }
                    }
                }
                else
                {
                    var realtimeRequestField = DataModelConstants.GetQuoteField(ospecifiedFieldId, TradeClass.Cash);
                    if (!this.SecurityRealtimeDic.ContainsKey(this._candleDataHandler.curSecurity))
                    {
                        this.SecurityRealtimeDic.Add(this._candleDataHandler.curSecurity, new Dictionary<uint, QuoteField>() { { originalFieldId, realtimeRequestField } });
                    }
                    else
                    {
                        this.SecurityRealtimeDic[this._candleDataHandler.curSecurity][originalFieldId] = realtimeRequestField;
                    }
                }
                // Set only after a well-formed entry and never reset in this method, so it stays
                // true through later preparses of scripts that have no realtime fields.
                this.IsNeedRequestOtherData = true;
            }
        }

        /// <summary>
        /// The incoming isMyLanguageSyntax is ignored, and execution always uses MyLanguage syntax.
        /// </summary>
        public override void CalculateDataByFormula(string packName, Security security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data, int beginIndex, int endIndex, string pyCode, bool isMyLanguageSyntax, bool isPush)
        {
            this.ExecutePythonFormula(packName, security, data, beginIndex, endIndex, pyCode, true, isPush);
        }
    }
}
