/*
 * Holds one stock price warn in a shape serialized with Newtonsoft.Json, built either fresh from a
 * threshold or from a received JsonData. CalculatePushData checks a quote update against the
 * warn's type and threshold. A hit is throttled per warn by UpdateResultData and then handled on
 * the UI dispatcher by UpdateResultDataWithUI, which records a WarnMessage, notifies, may close
 * the warn, and drives the window, flashing and alarm from the WarnMode bits. Closed warns are
 * ignored, so WarnStatus decides whether quotes are checked at all.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.Table;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk.Warn;
using ImageType = Weldalio.Context.Misc.ImageType;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;

namespace Weldalio.Sdk.StockWarn {
    public class WarnData {

        public string AppName { get; private set; } = "happ";
        public double LastPrice;
        [JsonIgnore]
        public DateTime Time;
        public string BuildTime = string.Empty;
        public string CodeName = string.Empty;
        public string comment = string.Empty;
        public string lasttime = "0:0:0:0";
        public string Mobileid = string.Empty;
        public string OPER = string.Empty;
        public string pcid = string.Empty;
        public string platform = "pc"; //默认pc,需要mob支持的传mob
        public string templates = string.Empty;
        public string type = string.Empty;
        public string UserId = string.Empty;
        public string value = string.Empty; //阈值
        public WarnType warnType = WarnType.UnNormal;
        /// <summary>
        /// Not serialized, so an instance made by the JSON constructor keeps Security.BadSecurity
        /// until the caller sets it.
        /// </summary>
        [JsonIgnore]
        public Security Security { get; set; } = Security.BadSecurity;

        [JsonIgnore]
        private MediaPlayer Player = new();

        [JsonConstructor]
        public WarnData() {

        }

        /// <summary>
        /// Creates a new warn from a threshold, with a fresh 32-digit hex pcid, the current user,
        /// type "2" and a BuildTime taken from the current time. warnType and value are assigned
        /// before templates and comment, which are derived from them.
        /// </summary>
        public WarnData(Security seccurity, string codename, WarnType warn_type, string number, int warnMode) {
            WarnMode = warnMode;
            UserId = NewProtocol.CurrentToken.Info.UserID;
            Security = seccurity;
            CodeName = codename;
            warnType = warn_type;
            type = "2";
            value = number;
            pcid = Guid.NewGuid().ToString("N");
            Time = DateTime.Now; //初始化的时间
            BuildTime = Weldalio.Sdk.Misc.converter.to_timestamp(Time).ToString();
            templates = WarnConstants.WarnTypeJsonMap[warnType];
            comment = GetComment();
            Mode = WarnController.TransferWarnModeString(warnMode, true);
        }

        /// <summary>
        /// 数据反序列化
        /// </summary>
        /// <param name="jsondata"></param>
        /// <param name="sec"></param>
        public WarnData(JsonData jsondata, Security sec) {
            CodeName = jsondata.DataInfo.StockName;
            Security = new Security(string.Empty, jsondata.DataInfo.StockCode);
            Security = sec;
            AppName = jsondata.AppName;
            BuildTime = jsondata.BuildTime;
            // BuildTime must be decimal integer text, because long.Parse throws on anything else;
            // the number is turned back into Time.
            Time = Weldalio.Sdk.Misc.converter.to_datetime(long.Parse(BuildTime));
            comment = jsondata.DataInfo.Comment;
            Mode = jsondata.DataInfo.Mode;
            // The warn type is recovered by looking up the received templates text in
            // DeWarnTypeJsonMap.
            warnType = WarnConstants.DeWarnTypeJsonMap[jsondata.DataInfo.Templates];
            templates = jsondata.DataInfo.Templates;

            type = jsondata.DataInfo.Type;
            UserId = jsondata.DataInfo.UserId;
            value = jsondata.DataInfo.Value;
            lasttime = jsondata.LastTime;
            Mobileid = jsondata.MobileId;
            OPER = jsondata.OPER;
            pcid = jsondata.PcId;
            platform = jsondata.PlatForm;
            // The Mode text carries both the mode bits and the open or closed status, so a
            // received warn resumes in the state it was saved with.
            var results = WarnController.TransferWarnMode(jsondata.DataInfo.Mode);
            WarnMode = results.Item1;
            WarnStatus = results.Item2;
        }

        public string Mode { get; set; }

        /// <summary>
        /// Re-prices the warn in place (the chart's warn line after a drag): its security, name, type
        /// and threshold, with the template, comment and mode text that follow from them.
        /// </summary>
        public void UpdateWarnData(Security seccurity, string codename, WarnType warn_type, string number) {
            Security = seccurity;
            CodeName = codename;
            warnType = warn_type;
            value = number;
            Time = DateTime.Now;
            BuildTime = Weldalio.Sdk.Misc.converter.to_timestamp(Time).ToString();
            templates = WarnConstants.WarnTypeJsonMap[warnType];
            comment = GetComment();
            // WarnMode and WarnStatus keep their values, so the rebuilt Mode text still reflects
            // whether the warn is open.
            Mode = WarnController.TransferWarnModeString(WarnMode, WarnStatus == WarnStatus.Open);
        }

        public int WarnMode { get; set; }

        /// <summary>
        /// Starts as Close. CalculatePushData does nothing until it is Open, and a hit without
        /// WarnMode bit 8 sets it back to Close.
        /// </summary>
        internal WarnStatus WarnStatus { get; set; } = WarnStatus.Close;

        /// <summary>
        /// 结合行情数据，计算预警条件是否满足
        /// </summary>
        /// <param name="dic"></param>
        public void CalculatePushData(Dictionary<Field, object> dic) {
            if (WarnStatus == WarnStatus.Close) {
                return;
            }

            // A quote update without the latest price is skipped entirely, even for the rise-based
            // types.
            if (!dic.ContainsKey(QuoteFields.latest)) {
                return;
            }

            // The price is formatted with the security's decimals: 3 gives "F3", so 12.3456
            // reports as "12.346".
            uint decimals = Weldalio.Core.collection_profile.GetCodeDecimal(Security); //精度
            string formatStr = "F" + decimals;

            object lastPrice = null;
            dic.TryGetValue(QuoteFields.latest, out lastPrice);

            double price = lastPrice.ValueAsDouble();

            if (lastPrice.IsBad()) {
                return;
            }

            object risePencentage = null;
            dic.TryGetValue(QuoteFields.rise_percentage, out risePencentage);
            double rises = risePencentage.ValueAsDouble(); //涨跌幅

            object KidsbockUpDown = null;
            dic.TryGetValue(QuoteFields.BLOCK_ACCER, out KidsbockUpDown);
            double kidsUpDown = KidsbockUpDown.ValueAsDouble(); //科创板涨速

            // A threshold that does not parse stops here, so the double.Parse calls below always
            // succeed.
            if (!double.TryParse(value, out var triggerNum)) {
                return;
            }

            // GJSZ fires at or above the threshold and GJXD at or below it. For example, value
            // "10.5" fires GJSZ for 10.50 and 10.80 but not for 10.49.
            if (warnType == WarnType.GJSZ) {
                if (lastPrice.IsBad() || double.IsNaN(price)) {
                    return;
                }

                if (price >= double.Parse(value)) {
                    UpdateResultData(this, price.ToString(formatStr));
                }
            }
            else if (warnType == WarnType.GJXD) {
                if (lastPrice.IsBad() || double.IsNaN(price)) {
                    return;
                }

                if (price <= double.Parse(value)) {
                    UpdateResultData(this, price.ToString(formatStr));
                }
            }
            else if (warnType == WarnType.RZF) {
                // RZF counts only non-negative change: 5.2 against "5" fires, while any negative
                // value is skipped.
                if (risePencentage.IsBad() || double.IsNaN(rises) || rises < 0) {
                    return;
                }

                if (rises >= double.Parse(value)) {
                    UpdateResultData(this, price.ToString(formatStr));
                }
            }
            else if (warnType == WarnType.RDF) {
                // RDF counts only non-positive change and compares its size: -3.2 against "3"
                // fires because |-3.2| >= 3.
                if (risePencentage.IsBad() || double.IsNaN(rises) || rises > 0) {
                    return;
                }

                if (Math.Abs(rises) >= double.Parse(value)) {
                    UpdateResultData(this, price.ToString(formatStr));
                }
            }
            else if (warnType == WarnType.KSZF) {
                if (KidsbockUpDown.IsBad() || double.IsNaN(kidsUpDown) || kidsUpDown < 0) {
                    return;
                }

                if (kidsUpDown >= double.Parse(value)) {
                    UpdateResultData(this, price.ToString(formatStr));
                }
            }
            else if (warnType == WarnType.KSDF) {
                if (KidsbockUpDown.IsBad() || double.IsNaN(kidsUpDown) || kidsUpDown > 0) {
                    return;
                }

                if (Math.Abs(kidsUpDown) >= double.Parse(value)) {
                    UpdateResultData(this, price.ToString(formatStr));
                }
            }
        }

        /// <summary>
        /// Builds the comment from the type's resource text. Price types append the value and
        /// StrYuan, ZXGG uses the text alone, and every other type appends the value and
        /// StrPresent.
        /// </summary>
        public string GetComment() {
            string comment = string.Empty;
            if (warnType == WarnType.GJSZ || warnType == WarnType.GJXD) {
                comment = WarnConstants.GetWarnTypeResourceString(warnType) + value.ToString() + WarnConstants.StrYuan;
            }
            else if (warnType == WarnType.ZXGG) {
                comment = WarnConstants.GetWarnTypeResourceString(warnType);
            }
            else {
                comment = WarnConstants.GetWarnTypeResourceString(warnType) + value.ToString() + WarnConstants.StrPresent;
            }

            return comment;
        }

        //触发时间缓存, 用于触发间隔时间判定
        [JsonIgnore]
        private static readonly object _lock = new object();
        /// <summary>
        /// triggerTime holds Unix seconds of this warn's last accepted hit, and is 0 until the
        /// first one. _lock above is static, so trigger checks of all WarnData instances run one at
        /// a time.
        /// </summary>
        [JsonIgnore]
        private long triggerTime = 0;

        /// <summary>
        /// Runs on the UI dispatcher after a throttled hit. The message is inserted at index 0, so
        /// WarnResultDataList reads newest first, and it is also appended to
        /// CloudWarnResultDataList.
        /// </summary>
        private async Task UpdateResultDataWithUI(WarnData data, string value) {
            var resultdata = new WarnMessage(data, value);
            WarnController.Instance.WarnResultDataList.Insert(0, resultdata);
            WarnController.Instance.CloudWarnResultDataList.Add(new StockWarnMessageData(resultdata));

            // The notification center is skipped for one special configuration value, while
            // B2BNotifyRceive is raised for every hit that has a subscriber.
            if (Helpers.GetSpecialConfig(Functions.Notification_Center, "") != "hevofuture") {
                NotificationManager.NotifyIncomeFirst?.Invoke(resultdata, new NotifyIncomeArgs() { data = new NotifyData(NotificationTypes.StockWarn, "", resultdata.StockName + " " + resultdata.Comment, ""), IsPopu = true });
            }
            B2BHelps.B2BNotifyRceive?.Invoke(resultdata, new NotifyIncomeArgs() { data = new NotifyData(NotificationTypes.StockWarn, "", resultdata.StockName + " " + resultdata.Comment, ""), IsPopu = true }); //增加对b2b账户的支持
            WarnController.Instance.ResultCount++;

            // Without bit 8 of WarnMode the warn is one-shot: it closes, its Mode text is rebuilt
            // and the quote feed is refreshed. For example, WarnMode 3 closes after firing, while
            // 11 stays open.
            if ((WarnMode & 8) != 8) {
                WarnStatus = WarnStatus.Close;
                Mode = WarnController.TransferWarnModeString(WarnMode, WarnStatus == WarnStatus.Open);
                await WarnController.Instance.FetchRealTimeQuoteData();
                await WarnController.Instance.ReStartDataFeed();
            }

            await WarnController.Instance.RefreshWarnMsgList();

            // Bit 1 opens a StockWarnWindow on the tab from GetInitShowTabType, and bit 2 plays
            // the alarm below; WarnMode 3 does both.
            if ((data.WarnMode & 1) == 1) {
                //弹出win
                new StockWarnWindow() { SelectedIndex = WarnController.Instance.GetInitShowTabType() }.Show();
            }

            if (WarnController.Instance.WarnTriggered != null) {
                WarnController.Instance.WarnTriggered(new AlertEventArgs(resultdata.WarnData.Security, Context.Misc.ImageType.WarnData));
                if (!WarnController.Instance.WarnFlashingTimer.Enabled) {
                    WarnController.Instance.WarnFlashingTimer.Start();
                }
            }

            // A failing alarm is reported to the APM center instead of escaping this async method.
            try {
                if ((data.WarnMode & 2) == 2) {
                    WarnController.Instance.PlayAlarm();
                }
            }
            catch (Exception ex) {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = @"WarnData", Business = "UpdateResultDataWithUI" }, ex);
            }
        }

        /// <summary>
        /// Throttles hits per warn: a hit is passed on only when more than TriggerInterval seconds
        /// have passed since the last accepted one. With an interval of 60, hits at t, t+30 and
        /// t+61 dispatch at t and t+61.
        /// </summary>
        private void UpdateResultData(WarnData data, string value) {
            lock (_lock) {
                long curtime = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
                if (curtime - triggerTime > WarnConstants.TriggerInterval) {
                    triggerTime = curtime;
                    // BeginInvoke queues the work on the UI thread and returns, so the lock is
                    // held only for the check.
                    Application.Current.Dispatcher.BeginInvoke(new Action(async () => {
                        await UpdateResultDataWithUI(data, value).ConfigureAwait(false);
                    }));
                }
            }
        }
    }
}
