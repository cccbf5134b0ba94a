/*
 * WarnData holds one stock alert, built either from the user's inputs or from a server JSON
 * record. It keeps its settings as a template key, a readable comment and a comma-separated mode
 * string. CalculatePushData checks each quote push against the threshold in value; on a hit,
 * UpdateResultData records a ResultData, adds it newest-first to the local lists and the result
 * listbox, sends notifications and plays the sound. An alert that is not set to Always is then
 * closed. Edits and removal go through the matching NoticeItem in Warn.WDYJ_listbox when there is
 * one; otherwise RemoveYJJG clears this alert's own results.
 */
using Google.Protobuf;
using Weldalio.Api.Web.SolrelixAssistF;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Notify;
using Weldalio.Core.Protocol;
using Weldalio.Core.Protocol.Message;
using Weldalio.GenCIF.Data;
using Weldalio.UGD.Application.Notice.Dto;
using Weldalio.UGD.AssistantF.Application.Contracts.Dtos.Models;
using Weldalio.UI;
using Newtonsoft.Json;
using PinYinConverterCore;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk.Warn;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;

namespace Weldalio.Sdk
{
    public class WarnData
    {
        /// <summary>
        /// When this is Close, CalculatePushData returns at once. GetMode writes Open as "1" and
        /// anything else as "0", and InitStausAndMode reads "1" back as Open and any other text as
        /// Close.
        /// </summary>
        public WarnStatus warnStatus;
        /// <summary>
        /// Threshold kept as text and parsed in CalculatePushData, so a non-numeric value makes
        /// every quote push return early. GetComment treats it as a price for GJSZ and GJXD and as
        /// a percentage for the other types except ZXGG.
        /// </summary>
        public string value = string.Empty;
        [JsonIgnore]
        public Security security = Security.BadSecurity;
        public WarnType warnType = WarnType.UnNormal;
        /// <summary>
        /// Not serialized; the server-side constructor rebuilds it from BuildTime.
        /// </summary>
        [JsonIgnore]
        public DateTime Time;
        /// <summary>
        /// GetMode and UpdateResultData index the Always, MessageTip, Voice and Phone keys
        /// directly, so each of these keys must be present.
        /// </summary>
        public Dictionary<WarnTouchMode, bool> WarnModedic = new Dictionary<WarnTouchMode, bool>();
        public double LastPrice;
        public string AppName = "happ";
        public string BuildTime = string.Empty;
        public string comment = string.Empty;
        public string mode = string.Empty;
        public string CodeName = string.Empty;
        public string templates = string.Empty;
        public string UserId = string.Empty;
        public string type = string.Empty;
        public string lasttime = "0:0:0:0";
        public string Mobileid = string.Empty;
        public string OPER = string.Empty;
        public string pcid = string.Empty;
        public string platform = "pc";

        //报警声音选择
        public string AlertVoice = "alert";

        [JsonIgnore]
        private MediaPlayer Player = new MediaPlayer();
        /// <summary>
        /// 用户本地持久化预警信息
        /// </summary>
        /// <param name="number">涨跌幅或价格</param>
        public WarnData(Security seccurity, string codename, WarnType warn_type,string number, Dictionary<WarnTouchMode, bool> WarnModeMap)
        {
            // Copies the entries into this object's own dictionary, so later changes to the
            // caller's map do not reach this alert.
            foreach (var item in WarnModeMap)
            {
                WarnModedic.Add(item.Key, item.Value);
            }
            // Takes the user id from the current login token, so a session must already be open.
            UserId = NewProtocol.CurrentToken.Info.UserID;
            security = seccurity;
            CodeName = codename;
            warnType = warn_type;
            type = "2";
            value = number;
            // A fresh 32-hex-digit id; UpdateResultData uses it to find the NoticeItem that
            // belongs to this alert.
            pcid = GetGuid;
            Time = DateTime.Now;
            // Kept as a numeric timestamp string, because the server-side constructor turns it
            // back into a DateTime with long.Parse.
            BuildTime = Misc.converter.to_timestamp(Time).ToString();
            // Must run after warnType and value are set: the template lookup, GetComment and
            // GetMode all read them. A warnType missing from WarnTypeJsonMap throws here.
            templates = Warn.WarnTypeJsonMap[warnType];
            comment = GetComment();
            mode = GetMode();
        }
        /// <summary>
        /// 服务端取出预警
        /// </summary>
        /// <param name="jsondata"></param>
        public WarnData(JsonData jsondata,Security sec)
        {
            CodeName = jsondata.DataInfo.StockName;
            security = new Security("", jsondata.DataInfo.StockCode);
            security = sec;
            AppName = jsondata.AppName;
            BuildTime = jsondata.BuildTime;
            // long.Parse throws FormatException if the server sends an empty or non-numeric
            // BuildTime.
            Time = Misc.converter.to_datetime(long.Parse(BuildTime));

            comment = jsondata.DataInfo.Comment;
            mode = jsondata.DataInfo.Mode;
            // Reverse lookup of the template key; an unknown key throws KeyNotFoundException.
            warnType = Warn.DeWarnTypeJsonMap[jsondata.DataInfo.Templates];
            templates = jsondata.DataInfo.Templates;
            type = jsondata.DataInfo.Type;
            UserId = jsondata.DataInfo.UserId;
            value = jsondata.DataInfo.Value;
            lasttime = jsondata.LastTime;
            Mobileid = jsondata.MobileId;
            OPER = jsondata.OPER;
            pcid = jsondata.PcId;
            platform = jsondata.PlatForm;
            //找到WarnModedic和warnstatus
            InitStausAndMode(jsondata.DataInfo.Mode);
        }

        /// <summary>
        /// The NoticeItem lookup and RemoveYJJG run before any field changes, because RemoveYJJG
        /// matches results by the current security, warnType and comment. Run after the update, it
        /// would no longer find the old alert's results.
        /// </summary>
        public void UpdateWarnData(Security seccurity, string codename, WarnType warn_type, string number)
        {
            var noticeItem = GetNoticeItemByWarn();
            if (Helpers.GetSpecialConfig(Functions.Warning_DrawLine, false)) {
                if (noticeItem == null)
                    this.RemoveYJJG();
                else
                    noticeItem.RemoveYJJG();
            }
            security = seccurity;
            CodeName = codename;
            warnType = warn_type;
            value = number;
            Time = DateTime.Now;
            templates = Warn.WarnTypeJsonMap[warnType];
            comment = GetComment();
            mode = GetMode();
            // The NoticeItem is refreshed only after the new comment and mode are built, so it
            // shows the updated text.
            if (noticeItem != null)
            {
                noticeItem.UpdateNoticeItem(this);
            }
        }

        /// <summary>
        /// A listed alert hands removal to its NoticeItem. An alert that is not listed removes
        /// itself from AddWarnDataList and from the security list, clears its results when line
        /// drawing is on, and reports ImageType.DisAble for its security.
        /// </summary>
        public void Remove()
        {
            NoticeItem noticeItem = GetNoticeItemByWarn();
            if (noticeItem == null)
            {
                LocalWarnData.Instance.AddWarnDataList.Remove(this);
                Warn.RemveAddSeccurityListItem(this.security);
                if (Helpers.GetSpecialConfig(Functions.Warning_DrawLine, false))
                    this.RemoveYJJG();
                if (NewStockWarnController.Instance.ResultTriggered != null)
                {
                    NewStockWarnController.Instance.ResultTriggered(this, new AlertEventArgs(this.security, ImageType.DisAble));
                }

            }
            else
                noticeItem.Remove();
        }

        /// <summary>
        /// Compares by reference, so another WarnData with identical fields does not match. Returns
        /// the first match, or null if the listbox holds none.
        /// </summary>
        private NoticeItem GetNoticeItemByWarn()
        {
            NoticeItem noticeItem = null;
            //遍历找到warndata对应的YJJG元素
            foreach (var item in Warn.WDYJ_listbox.Items)
            {
                NoticeItem temp = item as NoticeItem;
                if (temp.data == this)
                {
                    noticeItem = temp;
                    break;
                }
            }
            return noticeItem;
        }

        //删除预警同时删除部分预警结果(预警设置中修改报警值或删除报警时调用)
        public void RemoveYJJG()
        {
            // Matching items are collected first and removed afterwards, so the Items collection
            // is not changed while it is being enumerated. A result matches when its code, market,
            // result type (mapped from warnType) and comment text all equal this alert's.
            List<ResultItem> result_items = new List<ResultItem>();
            foreach (var item in Warn.YJJG_listbox.Items)
            {
                ResultItem resultItem = item as ResultItem;
                ResultData resdata = resultItem.ItemData;
                //表格元素对应拿出resultdata数据中temloadate值和comment值二者与预警值中的信息一样的(本地存储Code,market与预警中记录的Code,market一样；预警类型对应；预警信息相同）
                if (resdata.StockCode.Equals(this.security.Code.ToString()) && resdata.Stockmarket.Equals(this.security.Market.ToString())
                    && resdata.ResultType == Warn.WarnResultMap[warnType] && resdata.comment.Equals(this.comment))
                {
                    //预警结果表格中对应的元素
                    result_items.Add(resultItem);
                }
            }
            if (result_items.Count > 0)
            {
                foreach (ResultItem item in result_items)
                {
                    item.Remove(false);
                }
            }
            //删除本地存储的预警结果
            //取本地存储的预警结果的list
            List<ResultData> rtRD = new List<ResultData>();
            // Same collect-then-remove pattern: removing from a List<T> inside its own foreach
            // would throw InvalidOperationException.
            foreach (var resdata in LocalWarnData.Instance.WarnResultDataList)
            {
                //表中的资讯一样（本地存储Code,market与预警中记录的Code,market一样；预警类型对应；预警信息相同）
                if ((resdata.StockCode.Equals(this.security.Code.ToString()) && resdata.Stockmarket.Equals(this.security.Market.ToString())
                    && resdata.ResultType == Warn.WarnResultMap[warnType] && resdata.comment.Equals(this.comment)))
                {
                    rtRD.Add(resdata);
                }
            }
            if (rtRD.Count > 0)
            {
                foreach (ResultData item in rtRD)
                {
                    LocalWarnData.Instance.WarnResultDataList.Remove(item);
                }
            }
            if (NewStockWarnController.Instance.ResultTriggered != null)
            {
                // After the results are cleared, the controller is told the security's alert image
                // should be ImageType.Able again.
                NewStockWarnController.Instance.ResultTriggered(this, new AlertEventArgs(this.security, ImageType.Able));
            }
        }

        /// <summary>
        /// For example, GJSZ with value "10.5" gives the type text + "10.5" + Warn.StrYuan. ZXGG
        /// ignores value, and every other type ends with Warn.StrPresent. Because value is part of
        /// the comment, changing the threshold changes which results RemoveYJJG matches.
        /// </summary>
        public string GetComment()
        {
            string ret = string.Empty;
            if (warnType == WarnType.GJSZ || warnType == WarnType.GJXD)//价格
            {
                ret = Warn.GetWarnTypeText(warnType) + value.ToString() + Warn.StrYuan;
            }
            else if (warnType == WarnType.ZXGG)
            {
                ret = Warn.GetWarnTypeText(warnType);
            }
            else
            {
                ret = Warn.GetWarnTypeText(warnType) + value.ToString() + Warn.StrPresent;
            }
            return ret;
        }
        public string GetMode()
        {
            string warnStatusNumer = string.Empty;
            if (warnStatus == WarnStatus.Open)
            {
                warnStatusNumer = "1";
            }
            else
            {
                warnStatusNumer = "0";
            }
            // Serialized as six comma-separated fields: always, message tip, voice, status ("1"
            // open, "0" otherwise), alert voice name, phone. InitStausAndMode reads the same
            // positions, including the voice name at index 4. All four touch modes must be in
            // WarnModedic, or the lookup throws.
            return Warn.WarnModeJsonMap[WarnModedic[WarnTouchMode.Always]] + "," +
                Warn.WarnModeJsonMap[WarnModedic[WarnTouchMode.MessageTip]] + "," +
                Warn.WarnModeJsonMap[WarnModedic[WarnTouchMode.Voice]] + "," +
                warnStatusNumer + "," +
                AlertVoice + "," +
                Warn.WarnModeJsonMap[WarnModedic[WarnTouchMode.Phone]];

        }
        private void InitSecurity(CodeListReplyData reply)
        {
            if (reply.data.Count == 0)
            {
                return;
            }
            foreach (var item in reply.data)
            {
                if (CodeName == item.name)
                {
                    security = new Security(item.market_str, item.code);
                    Warn.AddSeccurityListItem(security);
                    break;
                }
            }
        }
        /// <summary>
        /// With fewer than six fields, this returns early: WarnModedic stays empty and warnStatus
        /// keeps its default. Fields after the sixth are ignored. It uses Add, so it expects an
        /// empty WarnModedic, as the server-side constructor provides. An unknown mode code throws
        /// in DeWarnModeJsonMap.
        /// </summary>
        private void InitStausAndMode(string StrMode)
        {
            string[] modearry = StrMode.Split(',');
            if (modearry.Length < 6)
            {
                return;
            }
            string alwaysMode = modearry[0];
            string schedMode = modearry[1];
            string voiceMode = modearry[2];
            string stauts = modearry[3];
            AlertVoice = modearry[4];
            string phoneMode = modearry[5];

            WarnModedic.Add(WarnTouchMode.MessageTip, Warn.DeWarnModeJsonMap[schedMode]);
            WarnModedic.Add(WarnTouchMode.Voice, Warn.DeWarnModeJsonMap[voiceMode]);
            WarnModedic.Add(WarnTouchMode.Always, Warn.DeWarnModeJsonMap[alwaysMode]);
            WarnModedic.Add(WarnTouchMode.Phone, Warn.DeWarnModeJsonMap[phoneMode]);
            // For example, "1" in the fourth field opens the alert, and "0" or any other text
            // closes it. The fifth field, such as "alert", becomes AlertVoice.
            if (stauts == "1")
            {
                warnStatus = WarnStatus.Open;
            }
            else
            {
                warnStatus = WarnStatus.Close;
            }
        }


        public void CalculatePushData(Dictionary<Field, object> dic)
        {
            if (warnStatus == WarnStatus.Close)
                return;
            if (!dic.ContainsKey(QuoteFields.latest))
                return;
            // The security's decimal count sets the format of the recorded price: for example, 2
            // gives "F2", so 12.3456 is stored as "12.35".
            uint decimal_length = Weldalio.Core.collection_profile.GetCodeDecimal(this.security);
            string format_str = "F" + decimal_length.ToString();
            object outValue;
            dic.TryGetValue(QuoteFields.latest, out outValue);
            double price = outValue.ValueAsDouble();
            if (outValue.IsBad())
            {
                return;
            }

            object prise;
            // A missing rise or speed field leaves the out value null; the IsBad and NaN checks in
            // each branch decide whether the value can be used.
            dic.TryGetValue(QuoteFields.rise_percentage, out prise);
            //prise可为null
            double rise = prise.ValueAsDouble();
            

            
            object riseSpeed;
            dic.TryGetValue(QuoteFields.BLOCK_ACCER, out riseSpeed);
            double riseSp = riseSpeed.ValueAsDouble();

            double tempValue = 0;
            // This guard rejects a non-numeric threshold before any branch runs, so the
            // double.Parse calls below never see text that fails to parse.
            if (!double.TryParse(value, out tempValue)) return;

            if (warnType == WarnType.GJSZ)//最新价格>=上线
            {
                if (outValue.IsBad() || double.IsNaN(price))
                {
                    return;
                }
                // Fires on every push at or above the threshold while the alert stays Open. That
                // only continues when Always is true, because UpdateResultData closes the alert
                // otherwise.
                if (price >= double.Parse(value))
                {
                    UpdateResultData(this, price.ToString(format_str));
                }
            }
            else if (warnType == WarnType.GJXD)//最新价格<=下限
            {
                if (outValue.IsBad() || double.IsNaN(price))
                {
                    return;
                }
                if (price <= double.Parse(value))
                {
                    UpdateResultData(this, price.ToString(format_str));
                }
            }
            else if (warnType == WarnType.RZF)//最新涨幅>=上线
            {
                // A negative rise is ignored here, so a rise alert never fires on a falling stock.
                if (prise.IsBad() || double.IsNaN(rise) || rise < 0)
                {
                    return;
                }
                if (rise >= double.Parse(value))
                {
                    // Every percentage and speed type records the latest price, not the rise, as
                    // the result value.
                    UpdateResultData(this, price.ToString(format_str));
                }
            }
            else if (warnType == WarnType.RDF)//最新跌幅>=下限(比如预警下限是5 当跌幅大于5%时就报警比如跌5.1% 正常跌幅都是-5.1 所以要取绝对值比较 -5.1+5.1=0)
            {
                if (prise.IsBad() || double.IsNaN(rise) || rise > 0)
                {
                    return;
                }
                // For example, a rise of -3 against a threshold of "3" fires, because the
                // comparison includes equality.
                if (Math.Abs(rise) >= double.Parse(value))
                {
                    UpdateResultData(this, price.ToString(format_str));
                }
            }
            else if (warnType == WarnType.KSZF)//涨速>=上线
            {
                // Uses the BLOCK_ACCER field as the rise speed; negative speeds are ignored, just
                // as negative rises are for RZF.
                if (riseSpeed.IsBad() || double.IsNaN(riseSp) || riseSp < 0)
                {
                    return;
                }
                if (riseSp >= double.Parse(value))
                {
                    UpdateResultData(this, price.ToString(format_str));
                }
            }
            else if (warnType == WarnType.KSDF)//跌速>=下线(比如预警下限是5 当跌速大于5%时就报警比如跌速5.1% 跌速都是-5 所以要取绝对值比较 -5+5=0)
            {
                if (riseSpeed.IsBad() || double.IsNaN(riseSp) || riseSp > 0)
                {
                    return;
                }
                if (Math.Abs(riseSp) >= double.Parse(value))
                {
                    UpdateResultData(this, price.ToString(format_str));
                }
            }
        }

        private void UpdateResultData(WarnData data, string value)
        {
            //创建预警信息
            ResultData resultData = new ResultData(data, value);
            // Inserted at index 0, here and in the listbox, so the newest result comes first.
            LocalWarnData.Instance.WarnResultDataList.Insert(0, resultData);

            //本地消息中心添加对象
            NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList.Add(new StockWarnMessageData(resultData));
            Warn.YJJG_listbox.Items.Insert(0, new ResultItem(resultData));


            // The notification-center handler is skipped only when the Notification_Center setting
            // equals this one value. The B2B handler below is called whenever it has a subscriber.
            if (Helpers.GetSpecialConfig(Functions.Notification_Center, "") != "hevofuture")
            {
                NotificationManager.NotifyIncomeFirst?.Invoke(resultData, new NotifyIncomeArgs()
                {
                    data = new Core.Protocol.Message.NotifyData(NotificationTypes.StockWarn, "", resultData.StockName+" "+ resultData.comment, "","", "none", "", "", "",""),
                    IsPopu = true
                }) ;
            }
            B2BHelps.B2BNotifyRceive?.Invoke(resultData, new NotifyIncomeArgs()
            {
                data = new Core.Protocol.Message.NotifyData(NotificationTypes.StockWarn, "", resultData.StockName + " " + resultData.comment, "", "", "none", "", "", "", ""),
                IsPopu = true
            });



            // Counts every result, whether or not the alert stays open.
            Warn.ResultCount += 1;
            //推送数据取消状态是、mode的重新拼接是否有要在设置预警状态前
            if (!WarnModedic[WarnTouchMode.Always])
            {
                this.warnStatus = WarnStatus.Close;
                this.mode = this.GetMode();
                Warn.StartDataFeed();
                NewStockWarnListDataInit.Instance.ReStartDataFeed();
            }
            // Matches by pcid rather than by reference, so a NoticeItem holding another WarnData
            // with the same id is refreshed too.
            foreach (var item in Warn.WDYJ_listbox.Items)
            {
                NoticeItem noticeItem = item as NoticeItem;
                if (data.pcid == noticeItem.data.pcid)
                {
                    noticeItem.UpdateNoticeStatus();
                }
            }

            NewStockWarnMessageDataInit.Instance.ReStartDataFeed();
            
            // With the small-window assistant on and the main window minimized, the ForbiddenWarn
            // setting (default "true") decides. If it cannot be parsed, the method returns before
            // the flashing and sound steps. If it is true, only the dialog is suppressed.
            if(Helpers.GetSpecialConfig(Functions.FuturesSmallWindowAssistant,false) && Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                //是否开启禁止推送消息
                if (!bool.TryParse(Weldalio.Sdk.FuturePro.SmallWindowConfig.Instance.GetValue(Weldalio.Sdk.FuturePro.ConfigureKeys.ForbiddenWarn, "true"),out bool temp))
                {
                    return;
                }
                else
                {
                    if (!temp && data.WarnModedic[WarnTouchMode.MessageTip])
                    {
                        NewStockWarnController.Instance.ResultDialog(2);
                    }
                }
            }
            else if (data.WarnModedic[WarnTouchMode.MessageTip])
            {
                NewStockWarnController.Instance.ResultDialog(2);
            }
            if (NewStockWarnController.Instance.ResultTriggered != null)
            {
                NewStockWarnController.Instance.ResultTriggered(this, new AlertEventArgs(resultData.warndata.security, ImageType.Flashing));
                // The shared flashing timer is started only when it is not already running.
                if (!StockWarn.GetInstance.WarnFlashingtimer.IsEnabled)
                {
                    StockWarn.GetInstance.WarnFlashingtimer.Start();
                }
            }
             // Only the sound step sits in the try block: an AlarmPlay exception is swallowed, so
             // the result and notifications already recorded stay in place.
             try
            {
                if (data.WarnModedic[WarnTouchMode.Voice])
                {
                    NewStockWarnController.Instance.AlarmPlay();
                }
            }
            catch (Exception)
            {
                //声音设备异常
            }
        }
        /// <summary>
        /// A property that makes a new GUID on every read and strips its hyphens, leaving 32 hex
        /// digits. Store the result once, as the local constructor does with pcid.
        /// </summary>
        public static string GetGuid
        {
            get
            {
                string guid_str = System.Guid.NewGuid().ToString();
                return guid_str.Replace("-", "");
            }
        }
    }
}
