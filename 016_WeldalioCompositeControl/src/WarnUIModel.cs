/*
 * Holds stock price alerts, checks them against live quote pushes, and records each hit as a
 * result row that is shared through static lists and list boxes on Warn. A WarnData is built
 * either from user input, which derives its template, comment text and comma-separated mode
 * string, or from a JSON record, whose mode string is parsed back into flags and an open or closed
 * status. When a push meets the threshold, a ResultData is inserted at the top of
 * Warn.WarnResultDataList and a ResultItem at the top of Warn.YJJG_listbox. The hit also raises
 * the unread count and can close a one-shot alert, show a dialog, flash the bell and play a sound.
 * ResultItem draws one result row with delete, an optional order button and double-click
 * navigation; removing or reading a row adjusts Warn.ResultCount and raises Warn.ResultTriggered
 * to change the bell image. Results are matched back to alerts by stock code, market, result type
 * text and comment, not by identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using System.Media;
using Flight.API;
using Weldalio.Bratenor;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.FuturePro;

namespace Weldalio.CompositeControl
{
    #region 预警数据 操作类
    /// <summary>
    /// 预警数据 操作类
    /// </summary>
    public class WarnData
    {
        /// <summary>
        /// Open alerts are checked on every quote push and closed ones are skipped. GetMode writes
        /// this status as "1" or "0" in the fourth slot of the mode string.
        /// </summary>
        public WarnStatus warn_status = WarnStatus.Open;//预警状态 开 关
        public WarnType warn_type = WarnType.UnNormal;//预警类型 高于 低于 等...
        /// <summary>
        /// Kept as text and parsed only when a push is checked, so a non-numeric value never
        /// triggers.
        /// </summary>
        public string value = string.Empty;//预警值 （正文中 高于 + value + 元的数据）
        public Security seccurity = Security.BadSecurity;//股票信息
        public DateTime Time;//具体时间
        /// <summary>
        /// GetMode and UpdateResultData index the Always, MessageTip, Voice and Phone keys
        /// directly, so all four must be present or the indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<WarnMode, bool> WarnModedic = new Dictionary<WarnMode, bool>();//预警模式字典
        public string AppName = "happ";//应用名称
        public string BuildTime = string.Empty;//预警生成时间
        public string comment = string.Empty;//预警说明正文
        /// <summary>
        /// Comma-separated flags in the order Always, MessageTip, Voice, status, AlertVoice, Phone,
        /// as written by GetMode and read by InitStausAndMode.
        /// </summary>
        public string mode = string.Empty;//预警模式
        public string CodeName = string.Empty;//股票名
        public string templates = string.Empty;
        public string UserId = string.Empty;
        public string type = string.Empty;
        public string lasttime = "0:0:0:0";
        public string Mobileid = string.Empty;
        public string OPER = string.Empty;
        public string pcid = string.Empty;
        public string platform = "pc";
        public string AlertVoice = "alert";
        public double LastPrice;//保存最新的价格信息

        /// <summary>
        /// Each alert owns its own player, which is used only when the Voice flag is set and a
        /// result fires.
        /// </summary>
        private SoundPlayer _player = new SoundPlayer();

        /// <summary>
        /// Used only by Copy, which then assigns every field itself.
        /// </summary>
        private WarnData()
        {

        }

        /// <summary>
        /// Field-by-field copy. WarnModedic is assigned by reference, so the copy and the original
        /// share one mode dictionary, while the copy gets its own SoundPlayer from the field
        /// initializer.
        /// </summary>
        public WarnData Copy()
        {
            WarnData copydata = new WarnData();
            copydata.warn_type = this.warn_type;
            copydata.value = this.value;
            copydata.seccurity = this.seccurity;
            copydata.WarnModedic = this.WarnModedic;
            copydata.warn_status = this.warn_status;
            copydata.AppName = this.AppName;
            copydata.BuildTime = this.BuildTime;
            copydata.comment = this.comment;
            copydata.mode = this.mode;
            copydata.CodeName = this.CodeName;
            copydata.templates = this.templates;
            copydata.UserId = this.UserId;
            copydata.Time = this.Time;
            copydata.type = this.type;
            copydata.lasttime = this.lasttime;
            copydata.Mobileid = this.Mobileid;
            copydata.OPER = this.OPER;
            copydata.pcid = this.pcid;
            copydata.platform = this.platform;
            copydata.AlertVoice = this.AlertVoice;
            copydata.LastPrice = this.LastPrice;
            return copydata;
        }

        /// <summary>
        /// Builds a new alert from user input. warn_type and value must be set before GetComment
        /// runs, and WarnModedic must be filled before GetMode runs, because both read those
        /// fields.
        /// </summary>
        public WarnData(Security seccurity, string codename, WarnType warn_type, string number, Dictionary<WarnMode, bool> WarnModeMap)
        {
            // Copies the caller's entries into this alert's own dictionary, so later changes to
            // the caller's map do not reach the alert.
            foreach (var item in WarnModeMap)
            {
                WarnModedic.Add(item.Key, item.Value);
            }
            this.UserId = NewProtocol.CurrentToken.Info.UserID;
            this.seccurity = seccurity;
            this.CodeName = codename;
            this.warn_type = warn_type;
            this.type = "2";
            this.value = number;
            // A fresh 32-character identifier; UpdateResultData uses it to find the matching
            // notice rows.
            this.pcid = GetGuid;
            Time = DateTime.Now;
            // Stored as a timestamp string; the JSON constructor parses it back with long.Parse
            // and converter.to_datetime.
            this.BuildTime = converter.to_timestamp(Time).ToString();
            // Throws if the alert type has no entry in WarnTypeJsonMap.
            templates = Warn.WarnTypeJsonMap[this.warn_type];
            comment = GetComment();
            mode = GetMode();
        }

        /// <summary>
        /// Rebuilds an alert from a stored record. The type is decoded from the template string
        /// through the reverse map, and the mode string is parsed last to fill the flags and
        /// status.
        /// </summary>
        public WarnData(JsonData jsondata, Security sec)
        {
            CodeName = jsondata.datainfo.stockname;
            seccurity = new Security("", jsondata.datainfo.stockcode);
            seccurity = sec; ;
            AppName = jsondata.appname;
            BuildTime = jsondata.buildtime;
            // long.Parse throws when buildtime is empty or not a whole number.
            Time = converter.to_datetime(long.Parse(BuildTime));
            comment = jsondata.datainfo.comment;
            mode = jsondata.datainfo.mode;
            warn_type = Warn.DeWarnTypeJsonMap[jsondata.datainfo.templates];
            templates = jsondata.datainfo.templates;
            type = jsondata.datainfo.type;
            UserId = jsondata.datainfo.userid;
            value = jsondata.datainfo.value;
            lasttime = jsondata.lasttime;
            Mobileid = jsondata.mobileid;
            OPER = jsondata.OPER;
            pcid = jsondata.pcid;
            platform = jsondata.platform;
            // If the mode string has fewer than six parts, the flags stay empty and the status
            // stays at its default of Open.
            InitStausAndMode(jsondata.datainfo.mode);
        }

        /// <summary>
        /// 快速修改
        /// </summary>
        /// <param name="seccurity"></param>
        /// <param name="codename"></param>
        /// <param name="warn_type"></param>
        /// <param name="number"></param>
        public void UpdateWarnData(Security seccurity, string codename, WarnType warn_type, string number)
        {
            // Old results are removed before any field changes, because RemoveYJJG matches results
            // on the current code, market, type and comment.
            NoticeItem itemfromWarn = GetNoticeItemByWarn();
            if (itemfromWarn == null)
            {
                // With no notice row, the result cleanup runs directly on this alert.
                RemoveYJJG();
            }
            else
            {
                itemfromWarn.RemoveYJJG();
            }

            this.seccurity = seccurity;//股票信息
            this.CodeName = codename;//股票名
            this.warn_type = warn_type;//预警类型 高于 低于 等...
            this.value = number;//预警值 （正文中 高于 + value + 元的数据）
            // Only Time is reset; BuildTime and pcid are kept, so the alert keeps its identity in
            // lists and notice rows.
            Time = DateTime.Now;
            templates = Warn.WarnTypeJsonMap[this.warn_type];
            // Comment and mode are rebuilt after the new type and value are set, so the comment
            // text matches the new threshold.
            comment = GetComment();
            mode = GetMode();

            // The notice row is refreshed only after all fields are updated.
            if (itemfromWarn != null)
            {
                itemfromWarn.UpdateNoticeItem(this);
            }

        }




        /// <summary>
        /// When the alert has a row in Warn.WDYJ_listbox, removal is handed to that row. Otherwise
        /// the alert is taken out of the alert list and the security list, its results are cleared,
        /// and a DisAble bell event follows the Able event that RemoveYJJG raises.
        /// </summary>
        public void Remove()
        {
            NoticeItem noticeItem = GetNoticeItemByWarn();
            if (noticeItem == null)
            {
                Warn.AddWarnDataList.Remove(this);
                Warn.RemveAddSeccurityListItem(this.seccurity);
                RemoveYJJG();
                if (Warn.ResultTriggered != null)
                {
                    Warn.ResultTriggered.Invoke(this, new AlertEventArgs(this.seccurity, ImageType.DisAble));
                }
            }
            else
            {
                noticeItem.Remove();
            }

        }

        #region 预警跳转
        /// <summary>
        /// Linear scan that matches by reference. Each item is cast with as and then read, so every
        /// item in the list box is expected to be a NoticeItem.
        /// </summary>
        private NoticeItem GetNoticeItemByWarn()
        {
            NoticeItem noticeItemByWarn = null;
            foreach (var item in Warn.WDYJ_listbox.Items)
            {
                var noticeitem = item as NoticeItem;
                if (noticeitem.data == this)
                {
                    noticeItemByWarn = noticeitem;
                    break;
                }
            }
            return noticeItemByWarn;
        }
        #endregion


        /// <summary>
        /// 移除预警结果
        /// </summary>
        public void RemoveYJJG()
        {
            #region 删除预警结果视图中相同的预警结果
            // Matching rows are collected first and removed afterwards, because removing from
            // Items while enumerating it would throw InvalidOperationException.
            List<ResultItem> itemlist = new List<ResultItem>();
            foreach (var item in Warn.YJJG_listbox.Items)
            {
                var resultitem = item as ResultItem;
                var data = resultitem.ItemData;
                // A row matches on code, market, result type text and comment. Two alerts on the
                // same stock with the same type and value produce the same comment, so results
                // from both are removed.
                if (data.StockCode.Equals(seccurity.Code.ToString()) && data.Stockmarket.Equals(seccurity.Market.ToString())
                    && data.ResultType == Warn.WarnResultMap[warn_type] && data.comment.Equals(comment))
                {
                    itemlist.Add(resultitem);
                }
            }
            if (itemlist.Count > 0)
            {
                foreach (var item in itemlist)
                {
                    // Passing false stops each row from raising its own event; one Able event is
                    // raised at the end instead.
                    item.Remove(false);
                }
            }

            #endregion

            #region 移除结果Data
            // ResultItem.Remove already dropped the data of each shown row. This pass catches
            // matching data that has no row.
            List<ResultData> removeresultlist = new List<ResultData>();
            foreach (var item in Warn.WarnResultDataList)
            {
                if (item.StockCode.Equals(seccurity.Code.ToString()) && item.Stockmarket.Equals(seccurity.Market.ToString())
                    && item.ResultType == Warn.WarnResultMap[warn_type] && item.comment.Equals(comment))
                {
                    removeresultlist.Add(item);
                }
            }

            if (removeresultlist.Count > 0)
            {
                foreach (var item in removeresultlist)
                {
                    Warn.WarnResultDataList.Remove(item);
                }
            }
            #endregion

            // Raised even when nothing matched.
            if (Warn.ResultTriggered != null)
            {
                Warn.ResultTriggered.Invoke(this, new AlertEventArgs(this.seccurity, ImageType.Able));
            }
        }


        /// <summary>
        /// 返回Comment信息
        /// </summary>
        /// <returns></returns>
        public string GetComment()
        {
            // Price alerts append the value and the yuan suffix, so JEJD with "10.5" gives the
            // type text + "10.5" + StrYuan. ZXGG uses the type text alone, and every other type
            // appends a percent suffix, so RZF with "5" gives the type text + "5" + StrPresent.
            string tempcomment = string.Empty;
            if (warn_type == WarnType.JEJD || warn_type == WarnType.GJXD)
            {
                tempcomment = Warn.GetWarnTypeText(this.warn_type) + this.value.ToString() + Warn.StrYuan;
            }
            else if (this.warn_type == WarnType.ZXGG)
            {
                tempcomment = Warn.GetWarnTypeText(this.warn_type);

            }
            else
            {
                tempcomment = Warn.GetWarnTypeText(this.warn_type) + this.value.ToString() + Warn.StrPresent;
            }
            return tempcomment;
        }

        /// <summary>
        /// 返回Mode信息
        /// </summary>
        /// <returns></returns>
        public string GetMode()
        {
            // The part order must match the indices read in InitStausAndMode. For example, Always
            // false, MessageTip true, Voice true, status Open, AlertVoice "alert" and Phone false
            // give map(false),map(true),map(true),1,alert,map(false).
            string statusstr = string.Empty;
            if (this.warn_status == WarnStatus.Open)
            {
                statusstr = "1";
            }
            else
            {
                statusstr = "0";
            }
            return Warn.WarnModeJsonMap[WarnModedic[WarnMode.Always]] + "," + Warn.WarnModeJsonMap[WarnModedic[WarnMode.MessageTip]]
             + "," + Warn.WarnModeJsonMap[WarnModedic[WarnMode.Voice]] + "," + statusstr + "," + AlertVoice + "," + Warn.WarnModeJsonMap[WarnModedic[WarnMode.Phone]];
        }



        private void InitSecurity(CodeListReplyData reply)
        {
            if (reply.data.Count == 0)
            {
                return;
            }
            foreach (CodeListItem item in reply.data)
            {
                if (this.CodeName == item.name)
                {
                    this.seccurity = new Security(item.market_str, item.code);
                    Warn.AddSeccurityListItem(seccurity);
                    break;
                }
            }

        }

        /// <summary>
        /// 创建预警模型时初始化掩码和预警状态
        /// </summary>
        /// <param name="StrMode"></param>
        private void InitStausAndMode(string StrMode)
        {
            // Splits the string written by GetMode. With fewer than six parts the method returns
            // and adds no flags.
            string[] TempArray = StrMode.Split(new char[] { ',' });
            if (TempArray.Length < 6)
            {
                return;
            }
            string always = TempArray[0];
            string message = TempArray[1];
            string sound = TempArray[2];
            string statusStr = TempArray[3];
            string voice = TempArray[4];
            string mobilephone = TempArray[5];

            // Dictionary.Add throws on an existing key. This runs from the JSON constructor, which
            // starts with an empty dictionary, so each key is added once.
            WarnModedic.Add(WarnMode.MessageTip, Warn.DeWarnModeJsonMap[message]);
            WarnModedic.Add(WarnMode.Voice, Warn.DeWarnModeJsonMap[sound]);
            WarnModedic.Add(WarnMode.Always, Warn.DeWarnModeJsonMap[always]);
            WarnModedic.Add(WarnMode.Phone, Warn.DeWarnModeJsonMap[mobilephone]);

            // Any value other than "1" closes the alert.
            if (statusStr == "1")
            {
                warn_status = WarnStatus.Open;
            }
            else
            {
                warn_status = WarnStatus.Close;
            }

        }

        /// <summary>
        /// 实盘行情推送时 相等于调用计算方法
        /// </summary>
        /// <param name="dic"></param>
        public void CalculatePushData(Dictionary<Field, object> dic)
        {
            // Returns early for closed alerts and for pushes without a latest price. Every result
            // records the latest price, even for percentage-based types.
            if (warn_status == WarnStatus.Close || !dic.ContainsKey(QuoteFields.latest))
            {
                return;
            }
            // Sets how many decimals the recorded price keeps. With 2 the format is "F2", so
            // 12.3456 is written as "12.35".
            uint ScaleDecimal = Weldalio.Core.collection_profile.GetCodeDecimal(seccurity);
            string Decimalstr = "F" + ScaleDecimal.ToString();

            object curObject = null;
            dic.TryGetValue(QuoteFields.latest, out curObject);
            double curValue = curObject.ValueAsDouble();
            if (curObject.IsBad())
            {
                return;
            }


            // Rise and acceleration may be missing from a push, in which case TryGetValue leaves
            // the object null. Each branch checks IsBad before using its own value.
            object riseObject = null;
            dic.TryGetValue(QuoteFields.rise_percentage, out riseObject);
            double riseValue = riseObject.ValueAsDouble();

            object accelerObject = null;
            dic.TryGetValue(QuoteFields.BLOCK_ACCER, out accelerObject);
            double accelerValue = accelerObject.ValueAsDouble();

            double warnTriggerValue = 0;
            // The threshold is parsed once here; text that is not a number ends the check.
            if (!double.TryParse(this.value, out warnTriggerValue))
            {
                return;
            };
            if (warn_type == WarnType.JEJD) //价格突破
            {
                if (curObject.IsBad() || double.IsNaN(curValue))
                {
                    return;
                }
                // Breakout test: with a threshold of 10, a latest price of 10.00 triggers.
                if (curValue >= double.Parse(this.value))
                {
                    UpdateResultData(this, curValue.ToString(Decimalstr));
                }
            }
            else if (warn_type == WarnType.GJXD) //价格下跌
            {
                if (curObject.IsBad() || double.IsNaN(curValue))
                {
                    return;
                }
                // Drop test: fires when the price is at or below the threshold.
                if (curValue <= double.Parse(this.value))
                {
                    UpdateResultData(this, curValue.ToString(Decimalstr));
                }
            }
            else if (warn_type == WarnType.RZF) //日涨幅
            {
                // Only a non-negative rise counts. With a threshold of 5, a rise of 5.2 triggers,
                // while -6 returns here.
                if (riseObject.IsBad() || double.IsNaN(riseValue) || riseValue < 0)
                {
                    return;
                }
                if (riseValue >= double.Parse(this.value))
                {
                    UpdateResultData(this, curValue.ToString(Decimalstr));
                }
            }
            else if (warn_type == WarnType.RDF) //日跌幅
            {
                // Only a non-positive rise counts, and it is compared by absolute value. With a
                // threshold of 5, a rise of -5.5 triggers.
                if (riseObject.IsBad() || double.IsNaN(riseValue) || riseValue > 0)
                {
                    return;
                }
                if (Math.Abs(riseValue) >= double.Parse(this.value))
                {
                    UpdateResultData(this, curValue.ToString(Decimalstr));
                }
            }
            else if (warn_type == WarnType.KSZF) //快速涨幅
            {
                // Same rule as the daily rise, applied to the acceleration field.
                if (accelerObject.IsBad() || double.IsNaN(accelerValue) || accelerValue < 0)
                {
                    return;
                }
                if (accelerValue >= double.Parse(this.value))
                {
                    UpdateResultData(this, curValue.ToString(Decimalstr));
                }
            }
            else if (warn_type == WarnType.KSDF) //快速跌幅
            {
                // Same rule as the daily drop, applied to the acceleration field.
                if (accelerObject.IsBad() || double.IsNaN(accelerValue) || accelerValue > 0)
                {
                    return;
                }
                if (Math.Abs(accelerValue) >= double.Parse(this.value))
                {
                    UpdateResultData(this, curValue.ToString(Decimalstr));
                }
            }
        }

        /// <summary>
        /// Runs on every qualifying push while the Always flag is set, so repeated hits add more
        /// results. Inserting at index 0 in both the data list and the list box keeps the newest
        /// result first and keeps both in the same order.
        /// </summary>
        private void UpdateResultData(WarnData data, string value)
        {
            ResultData resultdata = new ResultData(data, value);
            Warn.WarnResultDataList.Insert(0, resultdata);
            Warn.YJJG_listbox.Items.Insert(0, new ResultItem(resultdata));
            Warn.ResultCount++;//未读预警数量

            // A one-shot alert is closed here, so later pushes return at the top of
            // CalculatePushData.
            if (this.WarnModedic[WarnMode.Always] == false)//如果不是一直预警
            {
                this.warn_status = WarnStatus.Close; //预警结果触发后 预警状态 改成关闭状态
                Warn.StartDataFeed(); //预警结果触发 开启实盘行情
            }
            // Notice rows are matched by pcid rather than by reference, so every row carrying this
            // identifier refreshes its status.
            foreach (var item in Warn.WDYJ_listbox.Items)
            {
                var noticeitem = item as NoticeItem;
                if (data.pcid == noticeitem.data.pcid)
                {
                    noticeitem.UpdateNoticeStatus();
                }
            }

            // While the main window is minimized, the dialog appears only if the ForbiddenWarn
            // setting, read with a default of "true", parses as false. A value that does not parse
            // returns here, which also skips the bell and the sound.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                bool isForbidden;
                if (!Boolean.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.ForbiddenWarn, "true"), out isForbidden))
                {
                    return;
                }
                if (!isForbidden)
                {
                    if (data.WarnModedic[WarnMode.MessageTip])
                    {
                        StockWarn.GetInstance.ResultDialog(null);
                    }
                }
            }
            else
            {
                if (data.WarnModedic[WarnMode.MessageTip])
                {
                    StockWarn.GetInstance.ResultDialog(null);
                }
            }

            // Starts the bell flashing for this security. The timer is started only if it is not
            // already running, and ReadItem stops it once no result is flashing.
            if (Warn.ResultTriggered != null)
            {
                Warn.ResultTriggered.Invoke(this, new AlertEventArgs(resultdata.warndata.seccurity, ImageType.Flashing));
                if (!StockWarn.GetInstance.WarnFlashingtimer.IsEnabled)
                {
                    StockWarn.GetInstance.WarnFlashingtimer.Start();
                }
            }
            #region 预警声音
            // Any failure to load or play the sound is swallowed, so the result is still recorded
            // and shown.
            try
            {
                if (data.WarnModedic[WarnMode.Voice])
                {
                    string systemPath = AppDomain.CurrentDomain.BaseDirectory + @"res/AlerSound/alert" + ".wav";
                    _player.SoundLocation = systemPath;
                    this._player.Load();
                    _player.Play();
                }

            }
            catch (Exception)
            {
            }
            #endregion
        }

        /// <summary>
        /// Each read returns a new GUID as 32 hex digits with the dashes removed.
        /// </summary>
        public static string GetGuid
        {
            get
            {
                return Guid.NewGuid().ToString().Replace("-", "");
            }
        }

    }
    #endregion

    #region 单条预警结果数据

    /// <summary>
    /// 单条预警结果 操作类
    /// </summary>
    public class ResultItem : UserControl
    {
        /// <summary>
        /// Created only when ordering is allowed for the security and the product type is Future;
        /// otherwise it stays null.
        /// </summary>
        public TextBlock OrderBlock;
        public ResultData ItemData;
        #region 预警结果成员
        public TextBlock NameBlock = new TextBlock
        {
            Width = 140,
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center,
        };
        public TextBlock StyleBlock = new TextBlock
        {
            Width = 70,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center,
        };

        public TextBlock ConmentBlock = new TextBlock
        {
            Width = 160,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center,
        };
        public TextBlock PriceBlock = new TextBlock
        {
            Width = 70,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center,
        };


        public TextBlock TimeBlock = new TextBlock
        {
            Width = 130,
            TextAlignment = TextAlignment.Center,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center,
        };

        public TextBlock DeleteBlock = new TextBlock
        {
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center,
        };
        #endregion
        /// <summary>
        /// Lays the row out in a DockPanel: name, type, comment, price and time are docked left in
        /// that order, and delete is docked right. Font weight follows the read state.
        /// </summary>
        public ResultItem(ResultData resultdata)
        {
            ItemData = resultdata;
            if (ItemData.IsBlod)
            {
                SetFontWightBold();
            }
            else
            {
                SetFontWightNormal();
            }
            this.Height = 26;
            this.BorderThickness = ThickNessHelper.zero;
            this.BorderBrush = System.Windows.Media.Brushes.SeaGreen;
            this.Padding = ThickNessHelper.zero;
            DockPanel itempanel = new DockPanel { LastChildFill = true };
            this.Content = itempanel;
            DockPanel.SetDock(NameBlock, Dock.Left);
            DockPanel.SetDock(StyleBlock, Dock.Left);
            DockPanel.SetDock(ConmentBlock, Dock.Left);
            DockPanel.SetDock(PriceBlock, Dock.Left);
            DockPanel.SetDock(TimeBlock, Dock.Left);
            DockPanel.SetDock(DeleteBlock, Dock.Right);
            itempanel.Children.Add(NameBlock);
            itempanel.Children.Add(StyleBlock);
            itempanel.Children.Add(ConmentBlock);
            itempanel.Children.Add(PriceBlock);
            itempanel.Children.Add(TimeBlock);
            itempanel.Children.Add(DeleteBlock);

            NameBlock.Text = ItemData.ReusltName;
            StyleBlock.Text = ItemData.ResultType;
            ConmentBlock.Text = ItemData.comment;
            PriceBlock.Text = resultdata.ResultValue;
            // A result from today shows "今天" followed by the short time; older ones use the
            // general date and short time format.
            if (resultdata.Time.Date == DateTime.Now.Date)
            {
                TimeBlock.Text = "今天 " + resultdata.Time.ToString("t");
            }
            else
            {
                TimeBlock.Text = resultdata.Time.ToString("g");
            }
            DeleteBlock.Text = "删除";
            TextBlockExtension.SetForegroundKey(DeleteBlock, BrushKeys.DataFieldValue);
            // Deletes on mouse-down in the preview phase, before any handler on the row sees the
            // click.
            DeleteBlock.PreviewMouseLeftButtonDown += (sender, e) => { Remove(); };
            #region DeleteBlock样式

            DeleteBlock.MouseEnter += (sender, e) =>
            {
                DeleteBlock.Cursor = Cursors.Hand;
            };
            DeleteBlock.MouseLeave += (sender, e) =>
            {
                DeleteBlock.Cursor = Cursors.Arrow;
            };
            #endregion
            #region 预警下单
            // The order button depends on both the ordering permission check for the security and
            // the product type.
            var enableOrder = !SecurityHelper.IsForbidQuamevikOrder(new Security(resultdata.Stockmarket, resultdata.StockCode), false, true);

            if (enableOrder && ApiController.Instance.ProductType == ProductType.Future) //只开放期货的预警下单
            {
                OrderBlock = new TextBlock
                {
                    Text = "下单",
                    Margin = new Thickness(10, 0, 0, 0),
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Center
                };
                TextBlockExtension.SetForegroundKey(OrderBlock, Weldalio.UI.BrushKeys.DataRise);
                OrderBlock.Tag = resultdata;
                // The order click marks the row read, closes the enclosing window if its Tag is
                // "预警界面", opens the quote page, records the click action, and then sends the order
                // command.
                OrderBlock.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    var curBlock = sender as TextBlock;
                    var curData = curBlock.Tag as ResultData;
                    var command = new FutureHelperCommandArg
                    {
                        CommandType = FutureCommandType.OrderCommand,
                        MessageType = CommandMessageType.FutureHelperOrderResponse,
                        MessageArg = new string[] { curData.Stockmarket, curData.StockCode }
                    };
                    ReadItem();
                    var warn = Helpers.GetNearestParentWithType<WeldalioWindow>(this);
                    if (warn != null && warn.Tag != null && warn.Tag is string && warn.Tag.ToString().Equals("预警界面"))
                        warn.Close();
                    Warn.go_to_quotation_page(new Security(curData.Stockmarket, curData.StockCode), curBlock.GetOwnerWindow());
                    BratenorControl.SendActionInPage(25034, BratenorBurying.Clicked, new string[] { "预警下单" });
                    ConsoleEvents.InvokeFutureHelper(command);
                };
                #region OrderBlock鼠标样式
                OrderBlock.MouseEnter += (sender, e) =>
                {
                    OrderBlock.Cursor = Cursors.Hand;
                };
                OrderBlock.MouseLeave += (sender, e) =>
                {
                    OrderBlock.Cursor = Cursors.Arrow;
                };
                #endregion
                // Delete is re-docked to the left so the order button takes the right edge.
                DockPanel.SetDock(DeleteBlock, Dock.Left);
                DockPanel.SetDock(OrderBlock, Dock.Right);
                itempanel.Children.Add(OrderBlock);
            }

            #endregion
            #region 行情跳转
            // Opens the quote page for the row's security and marks the event handled.
            this.PreviewMouseDoubleClick += (sender, e) =>
            {
                Warn.go_to_quotation_page(new Security(ItemData.Stockmarket, ItemData.StockCode), this.GetOwnerWindow());
                e.Handled = true;
            };
            #endregion
        }

        /// <summary>
        /// Does nothing while WarnResultDataList is empty. The unread count drops only for a row
        /// that is still bold. triggerNow false, as passed by RemoveYJJG, suppresses the bell
        /// event. Rows restored from JSON have no alert and raise no event.
        /// </summary>
        public void Remove(bool triggerNow = true)
        {
            if (Warn.WarnResultDataList.Count <= 0)
            {
                return;
            }
            if (ItemData.IsBlod)
            {
                Warn.ResultCount--;
            }
            Warn.WarnResultDataList.Remove(ItemData);
            Warn.YJJG_listbox.Items.Remove(this);
            if (Warn.ResultTriggered != null)
            {
                if (ItemData.IsNullOfWarndata || !triggerNow)
                {
                    return;
                }
                Warn.ResultTriggered.Invoke(this, new AlertEventArgs(ItemData.warndata.seccurity, ImageType.Able));//trigger提示工具图片恢复默认状态
            }
        }

        /// <summary>
        /// 点击阅读之后对该预警数据的相关操作
        /// </summary>
        public void ReadItem()
        {
            // The unread count drops only while the bell is flashing and the count is positive, so
            // the count never goes below zero.
            ItemData.IsBlod = false; //设置为已读 //文字设置为正常字体
            SetFontWightNormal();
            if (ItemData.BellType == ImageType.Flashing)//未读消息数减一
            {
                if (Warn.ResultCount > 0)
                {
                    Warn.ResultCount--;
                }
            }
            ItemData.BellType = ImageType.DisAble;
            if (Warn.ResultTriggered != null)
            {
                if (ItemData.IsNullOfWarndata)
                {
                    return;
                }
                //如果 没有 闪动的
                if (Warn.WarnResultDataList.Find(item => { return item.BellType == ImageType.Flashing; }) == null)
                {
                    StockWarn.GetInstance.WarnFlashingtimer.Stop();
                }
                Warn.ResultTriggered.Invoke(this, new AlertEventArgs(ItemData.warndata.seccurity, ItemData.BellType));//trigger提示工具图片恢复默认状态

            }
        }

        /// <summary>
        /// 设置文字内容 正常字体 灰色
        /// </summary>
        public void SetFontWightNormal()
        {
            this.NameBlock.FontWeight = FontWeights.Normal;
            this.StyleBlock.FontWeight = FontWeights.Normal;
            this.ConmentBlock.FontWeight = FontWeights.Normal;
            this.PriceBlock.FontWeight = FontWeights.Normal;
            this.TimeBlock.FontWeight = FontWeights.Normal;
            this.DeleteBlock.FontWeight = FontWeights.Normal;

            NameBlock.Foreground = System.Windows.Media.Brushes.Gray;
            StyleBlock.Foreground = System.Windows.Media.Brushes.Gray;
            ConmentBlock.Foreground = System.Windows.Media.Brushes.Gray;
            PriceBlock.Foreground = System.Windows.Media.Brushes.Gray;
            TimeBlock.Foreground = System.Windows.Media.Brushes.Gray;
        }

        /// <summary>
        /// 设置文字内容加粗
        /// </summary>
        public void SetFontWightBold()
        {
            this.NameBlock.FontWeight = FontWeights.Bold;
            this.StyleBlock.FontWeight = FontWeights.Bold;
            this.ConmentBlock.FontWeight = FontWeights.Bold;
            this.NameBlock.FontWeight = FontWeights.Bold;
            this.PriceBlock.FontWeight = FontWeights.Bold;
            this.TimeBlock.FontWeight = FontWeights.Bold;
            this.DeleteBlock.FontWeight = FontWeights.Bold;
        }



    }
    #endregion


    #region ResultData数据

    /// <summary>
    /// 返回的结果数据 操作类
    /// </summary>
    public class ResultData
    {
        /// <summary>
        /// Null for results restored from JSON, which IsNullOfWarndata reports.
        /// </summary>
        public WarnData warndata;
        public DateTime Time;
        /// <summary>
        /// True means unread and drawn bold. New results start true, and results loaded from JSON
        /// start false.
        /// </summary>
        public bool IsBlod = true;//控制文字闪烁
        public ImageType BellType = ImageType.None;
        public string ReusltName = string.Empty;
        public string comment = string.Empty;
        public string ResultValue = string.Empty;
        public string ResultType = string.Empty;
        public string StrTime = string.Empty;
        public string StockName = string.Empty;
        public string Stockmarket = string.Empty;
        public string StockCode = string.Empty;
        /// <summary>
        /// Copies the stock and text fields at trigger time, so the row keeps its content even if
        /// the alert is later edited.
        /// </summary>
        public ResultData(WarnData data, string value)
        {
            warndata = data;
            StockCode = data.seccurity.Code.ToString();
            StockName = data.CodeName;
            Stockmarket = data.seccurity.Market.ToString();
            BellType = ImageType.Flashing;
            ReusltName = data.seccurity.Code.ToString() + " " + data.CodeName;
            ResultType = Warn.WarnResultMap[data.warn_type];
            Time = DateTime.Now;
            // Uses the culture-dependent general format, which the JSON constructor reads back
            // with DateTime.Parse.
            StrTime = Time.ToString("G");
            ResultValue = value;
            comment = data.comment;
        }

        /// <summary>
        /// Restored results have no alert, their bell stays None, and they start as read.
        /// DateTime.Parse throws if StrTime is not in a format the current culture can read.
        /// </summary>
        public ResultData(ResultJsonData jsondata)
        {
            ReusltName = jsondata.ReusltName;
            ResultType = jsondata.ResultType;
            comment = jsondata.comment;
            ResultValue = jsondata.ResultValue;
            StrTime = jsondata.StrTime;
            StockName = jsondata.StockName;
            Stockmarket = jsondata.Stockmarket;
            StockCode = jsondata.StockCode;
            IsBlod = false;
            Time = DateTime.Parse(StrTime);
        }

        public bool IsNullOfWarndata
        {
            get
            {
                return warndata == null;
            }
        }

    }
    #endregion
}
