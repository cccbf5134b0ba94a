/*
 * Central static state for stock alerts: condition records, the securities they watch, triggered
 * results, and the user's alert-mode switches. Lookup tables map WarnType and WarnMode values to
 * string-resource keys for display, and to short codes used in the saved JSON. Conditions and
 * results are saved through WarnManager to per-account text files. UpdateJsonToWarnDataList
 * rebuilds the condition and security lists by resolving stored codes to securities.
 * UpdateWarnDataListToJson writes them back, and it does nothing after a failed load. Results are
 * reloaded only when they were saved today, and their file also carries the mode switches.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.CompositeControl.FuturePro;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{    
    public static class Warn
    {
   
        /// <summary>
        /// Resource keys for the display name of each alert type. GetWarnTypeText throws
        /// KeyNotFoundException for any type missing here.
        /// </summary>
        public static Dictionary<WarnType, string> WarnTypeMap = new Dictionary<WarnType, string>
        {
            {WarnType.GJSZ, "Common.SecurityUppperToFuture"}, //股价上涨到
            {WarnType.GJXD, "Common.SecurityLowerToFuture"}, //股价向下到
            {WarnType.RZF, "Warn.WarnType.DayRiseOver"}, //日涨幅超过 
            {WarnType.RDF, "Warn.WarnType.DayFallOver"}, //日跌幅超过
            {WarnType.KSZF, "Warn.WarnType.5MinRiseOver"}, //5分钟涨幅超过
            {WarnType.KSDF, "Warn.WarnType.5MinFallOver"}, //5分钟跌幅超过
            {WarnType.JHJJYJ, "Warn.WarnType.BidNoWarn"},   //竞价无量预警
            {WarnType.ZXGG, "Warn.WarnType.Report"}, //最近公告
        };

        /// <summary>
        /// Resource keys for hints and validation messages, keyed by WarnType. The error members
        /// are used only as keys here.
        /// </summary>
        public static Dictionary<WarnType, string> WarnTypeTipMap = new Dictionary<WarnType, string>
        {
            {WarnType.GJSZ, "Warn.WarnTypeTip.RiseWave"},
            {WarnType.GJXD, "Warn.WarnTypeTip.FallWave"},
            {WarnType.RZF, "Common.SecurityGreaterThanFuture"}, //大于
            {WarnType.RDF, "Common.SecurityLessThanFuture"}, //小于
            {WarnType.ErrorNull, "Warn.WarnTypeTip.ConditionEmpty"}, //请填写完整的预警条件
            {WarnType.GJSZErrorfalse, "Warn.WarnTypeTip.PriceLessThanLatest"}, //预警价格必须高于最新价
            {WarnType.GJXDErrorfalse, "Warn.WarnTypeTip.PriceGreatThanLatest"},//预警价格必须低于最新价
            {WarnType.RZFErrorfalse, "Warn.WarnTypeTip.RiseOverPercentage10"},//预警涨幅必须小于10%
            {WarnType.RDFErrorfalse, "Warn.WarnTypeTip.FallOverPercentage10"},//预警跌幅必须小于10%
            {WarnType.ZeroError, "Warn.WarnTypeTip.InvalidInput"},//请输入有效的数据
            {WarnType.KSErrorfalse, "Warn.WarnTypeTip.RiseFallOver22"},
        };
        /// <summary>
        /// Single-letter type codes written to the saved JSON. DeWarnTypeJsonMap must stay its
        /// exact inverse, or saved records will not load back to the same type.
        /// </summary>
        public static Dictionary<WarnType, string> WarnTypeJsonMap = new Dictionary<WarnType, string>
        {
            {WarnType.GJSZ, "a"},
            {WarnType.GJXD, "b"},
            {WarnType.RZF, "c"},
            {WarnType.RDF, "d"},
            {WarnType.KSZF, "e"},
            {WarnType.KSDF, "f"},
            {WarnType.ZXGG, "g"},
        };
        public static Dictionary<string, WarnType> DeWarnTypeJsonMap = new Dictionary<string, WarnType>
        {
            {"a", WarnType.GJSZ},
            {"b", WarnType.GJXD},
            {"c", WarnType.RZF},
            {"d", WarnType.RDF},
            {"e", WarnType.KSZF},
            {"f", WarnType.KSDF},
            {"g", WarnType.ZXGG},
        };
        /// <summary>
        /// Encodes each on/off mode switch as "1" or "0" inside the comma-separated mode string of
        /// ResultJson. DeWarnModeJsonMap decodes it back.
        /// </summary>
        public static Dictionary<bool, string> WarnModeJsonMap = new Dictionary<bool, string>
        {
            {true,"1"},
            {false,"0"}
        };
        public static Dictionary<string, bool> DeWarnModeJsonMap = new Dictionary<string, bool>
        {
            {"1",true},
            {"0",false}
        };
        /// <summary>
        /// Resource keys for mode labels, read only through GetWarnModeText.
        /// </summary>
        private static Dictionary<WarnMode, string> WarnModeMap = new Dictionary<WarnMode, string>
        {
            {WarnMode.MessageTip,"Warn.WarnMode.PopWindow"},// 弹窗提示
            {WarnMode.Voice,"Warn.WarnMode.Alert"}, // 语音播报
            {WarnMode.Phone,"Warn.WarnMode.EarlyWaring"}, // 手机预警
            {WarnMode.Always,"Warn.WarnMode.ContinuousMonit"},  // 持续监控
        };
        public static Dictionary<WarnStatus, string> WarnStatusMap = new Dictionary<WarnStatus, string>
        {
            {WarnStatus.Open,"Warn.Running" }, //运行中
            {WarnStatus.Close,"Warn.NotRunning" }, //未运行
        };

        /// <summary>
        /// Category labels compared with ResultData.ResultType in GetIsWarning. They are resolved
        /// once, when the class is first used, so a later change of the string resources does not
        /// update them.
        /// </summary>
        public static Dictionary<WarnType, string> WarnResultMap = new Dictionary<WarnType, string>
        {
            {WarnType.GJSZ,Helpers.TryFindAppStringResource("Common.SecurityPriceClassFuture")}, //证券价格类
            {WarnType.GJXD,Helpers.TryFindAppStringResource("Common.SecurityPriceClassFuture")}, 
            {WarnType.RZF,Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")}, //证券波动类
            {WarnType.RDF,Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
            {WarnType.KSZF,Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
            {WarnType.KSDF,Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
            {WarnType.ZXGG,Helpers.TryFindAppStringResource("Warn.ResultNotifyType")}, //消息公告类
        };
        
        /// <summary>
        /// Quote fields listed for the alert feature: name, previous close and settlement, latest
        /// price, rise percentage, high, low and one more field.
        /// </summary>
        public static QuoteField[] list_fields =
        {
            QuoteFields.security_name,
            QuoteFields.prev_close,
            QuoteFields.pre_settlement,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.BLOCK_ACCER, 
        };
        /// <summary>
        /// Every stored alert condition. Its contents are replaced on load and saved by
        /// UpdateWarnDataListToJson.
        /// </summary>
        public static List<WarnData> AddWarnDataList = new List<WarnData>();   //已经添加的预警条件
        public static List<ResultData> WarnResultDataList = new List<ResultData>();   //预警结果
        /// <summary>
        /// Defaults: popup and voice on, phone and continuous monitoring off. InitWarnMode
        /// overwrites these from the result file, and ResultJson saves them.
        /// </summary>
        public static Dictionary<WarnMode, bool> Last_WarnModeMap = new Dictionary<WarnMode, bool>
        {
            {WarnMode.MessageTip,true},// 弹窗提示
            {WarnMode.Voice,true}, // 语音播报
            {WarnMode.Phone,false}, // 手机预警
            {WarnMode.Always,false},  // 持续监控
        };
        /// <summary>
        /// Voice name for alerts. InitWarnMode replaces it with the fifth field of the saved mode
        /// string.
        /// </summary>
        public static string WarnAlertVoice = "alert";
        /// <summary>
        /// Securities the data feed should cover. It can hold securities whose conditions are all
        /// closed; GetWorkSecyritys filters those out.
        /// </summary>
        public static List<Security> WarnSeccurityList = new List<Security>();   //所有的添加证券集合

        public static AlertResultTriggerHandler ResultTriggered;   //预警结果触发通知事件
        public static AlertAddTriggerredAHandler AlertAddTriggered;
        public static AlertResultTriggerHandler AlertFlashingTriggered;
        public static CheckHandler DeleteBtnStausHanler;

        /// <summary>
        /// Shared static WPF list boxes, created on whichever thread first touches Warn. A WPF
        /// element can have only one parent, so each can be placed in only one container at a time.
        /// YJJG_listbox is expected to hold ResultItem entries, which GetBelltype and GetIsWarning
        /// cast without checking.
        /// </summary>
        public static ListBox WDYJ_listbox = new ListBox
        {
            Height = 280,
            BorderThickness = new Thickness() { Left = 0, Right = 0, Top = 0, Bottom = 0 },
        };
        public static ListBox YJJG_listbox = new ListBox
        {
            Height = 280,
            BorderThickness = new Thickness(){Left = 0,Right = 0,Top = 0,Bottom = 0},
        };

        /// <summary>
        /// Passed to TipBox.SetVisable when a bell has no conditions left.
        /// </summary>
        public static long ResultCount = 0;
        public static ResultMessageBox TipBox = new ResultMessageBox();
        public static bool IsMode = false;
        /// <summary>
        /// Set when loading the conditions throws. While it is set, UpdateWarnDataListToJson does
        /// not overwrite the stored file with the partly filled list.
        /// </summary>
        private static bool _warnLoadFailed = false;

        public static object _sync = new object();
        /// <summary>
        /// Maps the type to its resource key, then resolves it to display text.
        /// </summary>
        public static string GetWarnTypeText(WarnType warnType)
        {
            return WarnTypeMap[warnType].TryFindAppStringResource();
        }

        public static string GetWarnTypeTipText(WarnType warnType)
        {
            return WarnTypeTipMap[warnType].TryFindAppStringResource();
        }

        public static string GetWarnModeText(WarnMode warnMode)
        {
            return WarnModeMap[warnMode].TryFindAppStringResource();
        }

        public static string StrYuan
        {
            get { return @"Common.Unit.Yuan".TryFindAppStringResource(); }
        }
        public static string StrPresent
        {
            get { return @"Common.Unit.Percentage".TryFindAppStringResource(); }
        }

        /// <summary>
        /// Adds the security when it is not yet listed, or when the listed match is null or bad. In
        /// either case it then tries to start the data feed.
        /// </summary>
        public static void AddSeccurityListItem(Security secur)
        {
            Security sec = WarnSeccurityList.Find(item => item == secur);
            if (sec == null || Security.IsNullOrBad(sec))
            {
                WarnSeccurityList.Add(secur);
            }
            StartDataFeed();
        }

        /// <summary>
        /// The security stays in the list while any condition still refers to it. It is removed
        /// only when no condition uses it and the match found is a valid security.
        /// </summary>
        public static void RemveAddSeccurityListItem(Security secur)
        {
            
            WarnData _warnd = AddWarnDataList.Find(item => item.seccurity == secur);
            Security sec = WarnSeccurityList.Find(item => item == secur);
            if (_warnd == null)
            {
                if (!Security.IsNullOrBad(sec))
                {
                    WarnSeccurityList.Remove(sec);
                }
            }
            StartDataFeed();
        }

        /// <summary>
        /// Returns securities that have at least one Open condition, in the order of
        /// WarnSeccurityList. A security with only Close conditions is left out.
        /// </summary>
        public static List<Security> GetWorkSecyritys()
        {
            List<Security> list = new List<Security>();
            foreach (var secur in WarnSeccurityList)
            {
                if (AddWarnDataList.Find(data => data.seccurity == secur && data.warn_status == WarnStatus.Open) != null)
                {
                    list.Add(secur);
                    
                }
            }
            return list;
        }

        /// <summary>
        /// Starts the feed only when there is at least one security, so an empty list starts
        /// nothing.
        /// </summary>
        public static void StartDataFeed()
        {
            if (WarnSeccurityList.Count > 0)
            {
                StockWarn.GetInstance.StartDataFeed();
            }
        }

        public static void show()
        {
            string text = string.Empty;
            foreach (Security sec in WarnSeccurityList)
            {
                text = text + sec.ToString() + "\n";
            }
        }
        
        /// <summary>
        /// Sets the bell icon by priority and returns it. First, a flashing result for the security
        /// gives Flashing. Next, any open condition gives Able. Next, any condition at all gives
        /// DisAble. Otherwise the bell has no conditions. Only the first two states notify
        /// listeners with the matching state, Flashing excepted. A flashing result is looked for in
        /// the results list box, not in WarnResultDataList.
        /// </summary>
        public static ImageType GetBelltype(AnimatableBell bell, Security sec)
        {
            foreach(var temp in YJJG_listbox.Items )
            {
                ResultItem _item = temp as ResultItem;
                if (_item.ItemData.BellType == ImageType.Flashing && _item.ItemData.warndata.seccurity == sec)
                {
                    bell.BellImageType = ImageType.Flashing;
                    bell.FlashingEvent?.Invoke(bell, true);
                    return bell.BellImageType;
                }
            }
            List<WarnData> sec_datas = AddWarnDataList.Where(data => data.seccurity == sec).ToList();
            foreach (WarnData data in sec_datas)
            {
                if (data.warn_status == WarnStatus.Open)
                {
                    bell.BellImageType = ImageType.Able;
                    bell.FlashingEvent?.Invoke(bell, false);
                    AlertAddTriggered?.Invoke(data.seccurity, ImageType.Able);
                    return bell.BellImageType;
                }
            }
            // All conditions reaching here are closed, because an open one returned above. So the
            // first condition decides DisAble.
            foreach (WarnData data in sec_datas)
            {
                bell.BellImageType = ImageType.DisAble;
                bell.FlashingEvent?.Invoke(bell, false);
                AlertAddTriggered?.Invoke(data.seccurity, ImageType.DisAble);
                return bell.BellImageType;
            }

            // No condition remains. The icon is cleared only for Normal bells, yet None is
            // returned for every bell type.
            TipBox.SetVisable(ResultCount);
            if (bell.BellType == AlertType.Normal)
            {
                bell.BellImageType = ImageType.None;
            }
           
            bell.FlashingEvent?.Invoke(bell, false);
            AlertAddTriggered?.Invoke(bell.security, ImageType.DisAble);
            return ImageType.None;
        }

        /// <summary>
        /// Reports whether the results list already shows a flashing entry for this condition. A
        /// match needs the same code, market, result category and comment. WarnResultMap throws for
        /// a type it has no entry for, such as JHJJYJ.
        /// </summary>
        public static bool GetIsWarning(WarnData warnData)
        {
            foreach(var  temp in YJJG_listbox.Items )
            {
                ResultData _data = (temp as ResultItem).ItemData;
                if (_data.StockCode.Equals(warnData.seccurity.Code.ToString()) 
                    && _data.Stockmarket.Equals(warnData.seccurity.Market.ToString())
                    && _data.ResultType == WarnResultMap[warnData.warn_type]
                    && _data.comment.Equals(warnData.comment)
                    && _data.BellType == ImageType.Flashing
                    )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when the row is not realized, for example when it is virtualized away. When
        /// the row exists but the cell does not, it scrolls the column into view and asks the
        /// generator a second time.
        /// </summary>
        public static   DataGridCell GetCell(DataGrid datagrid, int rowIndex, int columnIndex)
        {
            DataGridRow rowContainer = (DataGridRow)datagrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                if (cell == null)
                {
                    datagrid.ScrollIntoView(rowContainer, datagrid.Columns[columnIndex]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search of the visual tree. It returns the first descendant of type T in
        /// child order, or null if there is none.
        /// </summary>
        public static  T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {

                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);

                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }

            }

            return child;
        }

        /// <summary>
        /// Returns the index of the column whose header text is "名称". If no header matches, it
        /// falls back to 2. rowIndex must be a valid row, because the row is looked up first.
        /// </summary>
        public static   int Get_ColumnIndex(DataGrid datagrid, int rowIndex)
        {
            int cloumn_index = 2;

            var item = datagrid.Items[rowIndex];
            foreach (DataGridColumn col in datagrid.Columns)
            {
                if (col.Header.ToString().Equals("名称"))
                {
                    cloumn_index = datagrid.Columns.IndexOf(col);
                    break;
                }
            }
            return cloumn_index;
        }
        
        /// <summary>
        /// Serializes every condition into the condition file of the current account.
        /// </summary>
        public static void UpdateWarnDataListToJson()
        {
            if (_warnLoadFailed) return;
            string json = JsonHelper.SerializeObjectByModel(new WarnJson(Warn.AddWarnDataList));
            WarnManager.instance.WriteJson(json);
        }

        /// <summary>
        /// An async void method: callers cannot await it, and the lists stay empty until the
        /// lookups finish. Both lists are cleared first, so an empty or missing file leaves no
        /// conditions. Any exception, from parsing or from a lookup, sets _warnLoadFailed and keeps
        /// whatever was loaded before it.
        /// </summary>
        public static async void UpdateJsonToWarnDataList()
        {
            _warnLoadFailed = false;
            WarnSeccurityList.Clear();
            string json = WarnManager.instance.ReadJson();
            AddWarnDataList.Clear();
            if (json.Length <= 0) return;
            try
            {
                var warn_json = JsonHelper.DeserializeObjectByString<WarnJson>(json, false);
                // Only the code is stored, without the market. So all non-empty codes go to the
                // server in one fuzzy search, and each record is matched by code afterwards.
                List<string> codes = new List<string>();
                foreach (JsonData jd in warn_json.data)
                {
                    if (jd.datainfo.stockcode.Length > 0)
                    {
                        codes.Add(jd.datainfo.stockcode);
                    }
                }
                DataResponseV2 reply = await NewProtocol.DataCenter.RequestFuzzySecurityV2(codes);
                SearchLikeSecurityReplyData reply_data = new SearchLikeSecurityReplyData(reply);

                foreach (JsonData item in warn_json.data)
                {
                    // Takes the first security with the same code. If several markets share the
                    // code, the name cache decides, and the fuzzy result stays when the cache
                    // returns a bad security.
                    List<Security> list_security = reply_data.securities.FindAll(sun => sun.Code.ToString() == item.datainfo.stockcode);
                    Security sec = Security.BadSecurity;
                    if (list_security != null && list_security.Count > 0)
                        sec = list_security[0];
                    if (list_security.Count > 1)
                    {
                        //多个code返回值不知道哪个是哪个
                        Security security_result = await Jalsavan.Sdk.StockNameQuery.StockNameCache.Instance.AsyncGetSecurityByCode(item.datainfo.stockcode);
                        if (!Security.IsNullOrBad(security_result))
                            sec = security_result;
                    }

                    // A record whose code cannot be resolved is dropped, so the next save leaves
                    // it out of the file.
                    if (!Security.IsNullOrBad(sec))
                    {
                        WarnData data = new WarnData(item, sec);
                        AddWarnDataList.Add(data);
                        if (!WarnSeccurityList.Contains(sec))
                        {
                            WarnSeccurityList.Add(sec);
                        }
                    }
                }
                // A bad security with Able tells listeners that the whole list was reloaded, not
                // that one security changed.
                ResultTriggered?.Invoke(null, new AlertEventArgs(Security.BadSecurity, ImageType.Able)); 
                StartDataFeed();
            }
            catch (Exception) { _warnLoadFailed = true; }
        }     
        /// <summary>
        /// Reloads saved results and the mode switches. Results are kept only when the saved date
        /// equals today, so the list starts empty on a new day. The mode switches are applied
        /// whatever the date. Parse failures are swallowed and leave the result list empty.
        /// </summary>
        public static void UpdateJsonToWarnResultDataList()
        {
            string json = WarnManager.instance.ReadResultJson();
            WarnResultDataList.Clear();
            if (json.Length <= 0) return;
            try
            {
                var warn_json = JsonHelper.DeserializeObjectByString<ResultJson>(json, false);

                InitWarnMode(warn_json.mode);
                // The date is written with DateTime.Today.ToString() and read with DateTime.Parse,
                // both under the current culture.
                if (DateTime.Parse(warn_json.del).Equals(DateTime.Today))
                {
                    foreach (ResultJsonData item in warn_json.data)
                    {
                        ResultData data = new ResultData(item);
                        WarnResultDataList.Add(data);
                    }
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Also saves today's date and the current mode switches, which ResultJson adds.
        /// </summary>
        public static void UpdateResultDataListToJson()
        {
            string json = JsonHelper.SerializeObjectByModel(new ResultJson(Warn.WarnResultDataList));
            WarnManager.instance.WriteResultJson(json);
        }

        /// <summary>
        /// Falls back to the primary layout window when none is given. It switches to the quotation
        /// page first, then runs the keyboard result command with the security, so the security
        /// opens on that page.
        /// </summary>
        public static void go_to_quotation_page(Security sec, LayoutWindow ownerWindow = null)
        {
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs { new_security = sec };
            if (ownerWindow == null)
            {
                ownerWindow = LayoutWindowManager.PrimaryWindow;
            }
            ownerWindow.MainWidget.GotoPage(PageNames.QuotationPage, (KeyboardElfResultCastArgs)null);
            ((ConsoleCommand)ConsoleCommands.keyboard_elf_result_cast).ExecuteCommand(args, ownerWindow);
        }

        /// <summary>
        /// Parses the mode string written by ResultJson: always, popup, voice, a constant, voice
        /// name, phone. For example, the defaults give "0,1,1,1,alert,0", which turns popup and
        /// voice on, phone and always off, and sets the voice to "alert". The fourth field is
        /// ignored. A string with fewer than six fields changes nothing. A switch value other than
        /// "0" or "1" throws KeyNotFoundException, which UpdateJsonToWarnResultDataList swallows.
        /// </summary>
        private static void InitWarnMode(string StrMode)
        {
            string[] modes = StrMode.Split(',');
            if (modes.Length < 6) return;
            string always = modes[0];
            string messageTip = modes[1];
            string voice = modes[2];
            string alertVoice = modes[4];
            string phone = modes[5];
            Last_WarnModeMap.Clear();
            Last_WarnModeMap.Add(WarnMode.MessageTip, DeWarnModeJsonMap[messageTip]);
            Last_WarnModeMap.Add(WarnMode.Voice, DeWarnModeJsonMap[voice]);
            Last_WarnModeMap.Add(WarnMode.Always, DeWarnModeJsonMap[always]);
            Last_WarnModeMap.Add(WarnMode.Phone, DeWarnModeJsonMap[phone]);
            WarnAlertVoice = alertVoice;
        }
    }

    /// <summary>
    /// The saved form of the condition list: one JsonData per condition.
    /// </summary>
    public class WarnJson
    {
        public List<JsonData> data = new List<JsonData>();
        public string del = string.Empty;

        /// <summary>
        /// Copies each condition into the stored shape. Only the security code is kept, so loading
        /// must resolve the market again by code.
        /// </summary>
        public WarnJson(List<WarnData> WarnDataList)
        {
            foreach (WarnData warnData in WarnDataList)
            {
                JsonData jd = new JsonData
                {
                    appname = warnData.AppName,
                    buildtime = warnData.BuildTime,
                };
                jd.datainfo.comment = warnData.comment;
                jd.datainfo.mode = warnData.mode;
                jd.datainfo.stockcode = warnData.seccurity.Code.ToString();
                jd.datainfo.stockname = warnData.CodeName;
                jd.datainfo.templates = warnData.templates;
                jd.datainfo.type = warnData.type;
                jd.datainfo.userid = warnData.UserId;
                jd.datainfo.value = warnData.value;
                jd.lasttime = warnData.lasttime;
                jd.mobileid = warnData.Mobileid;
                jd.OPER = warnData.OPER;
                jd.pcid = warnData.pcid;
                jd.platform = warnData.platform;
                data.Add(jd);
            }
        }

        /// <summary>
        /// Lets the deserializer create an empty instance.
        /// </summary>
        public WarnJson()
        {
        }
    }

    /// <summary>
    /// One stored condition record. The defaults apply only when WarnJson leaves a field unset,
    /// which its constructor does not do.
    /// </summary>
    public class JsonData
    {
        public string appname = "happ";
        public string buildtime = string.Empty;
        public DataInfo datainfo = new DataInfo();
        public string lasttime = string.Empty;
        public string mobileid = string.Empty;
        public string OPER = "0";
        public string pcid = string.Empty;
        public string platform = "pc";
    }

    public class DataInfo
    {
        public string comment = string.Empty;
        public string mode = string.Empty;
        public string stockcode = string.Empty;
        public string stockname = string.Empty;
        public string templates = string.Empty;
        public string type = string.Empty;
        public string userid = string.Empty;
        public string value = string.Empty;
    }

    /// <summary>
    /// The saved form of the result list, plus the save date in del and the mode switches in mode.
    /// </summary>
    public class ResultJson
    {
        public List<ResultJsonData> data = new List<ResultJsonData>();
        public string del = string.Empty;
        public string mode = string.Empty;

        public ResultJson(List<ResultData> WarnesultDataList)
        {
            // The current date. UpdateJsonToWarnResultDataList compares it with today on load.
            del = DateTime.Today.ToString();
            // Field order must match what InitWarnMode reads: always, popup, voice, "1", "alert",
            // phone. The fourth and fifth fields are fixed text here, so WarnAlertVoice is not
            // saved.
            mode = Warn.WarnModeJsonMap[Warn.Last_WarnModeMap[WarnMode.Always]]
                + "," + Warn.WarnModeJsonMap[Warn.Last_WarnModeMap[WarnMode.MessageTip]]
                + "," + Warn.WarnModeJsonMap[Warn.Last_WarnModeMap[WarnMode.Voice]]
                + ",1,alert,"
                + Warn.WarnModeJsonMap[Warn.Last_WarnModeMap[WarnMode.Phone]];
            foreach (ResultData result in WarnesultDataList)
            {
                ResultJsonData item = new ResultJsonData
                {
                    ReusltName = result.ReusltName,
                    ResultType = result.ResultType,
                    comment = result.comment,
                    ResultValue = result.ResultValue,
                    StrTime = result.StrTime,
                    StockName = result.StockName,
                    Stockmarket = result.Stockmarket,
                    StockCode = result.StockCode,
                };
                data.Add(item);
            }
        }

        public ResultJson()
        {
        }
    }

    /// <summary>
    /// One stored result with its display strings. The bell state is not saved.
    /// </summary>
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

    /// <summary>
    /// File access for the alert lists. Paths live in static fields that every call to the instance
    /// getter resets, so the file methods must be reached through instance to act on the current
    /// account's files.
    /// </summary>
    public class WarnManager
    {
        private static WarnManager _instance = new WarnManager();
        private static string file_path = string.Empty;
        private static string directory = string.Empty;
        private static string file_result_path = string.Empty;

        public static WarnManager instance
        {
            get
            {
                string account = NewProtocol.CurrentToken.Info.Account;
                string baseDir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\StockWarn";
                file_path = baseDir + "\\alertlist.txt";
                file_result_path = baseDir + "\\alertResultlist.txt";
                directory = baseDir;
                return _instance;
            }
        }

        /// <summary>
        /// Creates the directory when needed and replaces the file (FileMode.Create truncates it),
        /// adding a newline at the end. Every exception is swallowed, so a failed write leaves no
        /// sign to the caller.
        /// </summary>
        public void WriteJson(string text)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                using (FileStream stream = new FileStream(file_path, FileMode.Create, FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine(text);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Creates the directory when needed. Returns an empty string when the file is missing or
        /// reading fails, and callers treat an empty string as no saved data.
        /// </summary>
        public string ReadJson()
        {
            string json = string.Empty;
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                if (!File.Exists(file_path))
                {
                    return json;
                }
                using (FileStream stream = new FileStream(file_path, FileMode.Open, FileAccess.Read))
                using (StreamReader reader = new StreamReader(stream))
                {
                    json = reader.ReadToEnd();
                }
            }
            catch (Exception) { }
            return json;
        }

        /// <summary>
        /// Same as WriteJson but for the result file; errors are swallowed in the same way.
        /// </summary>
        public void WriteResultJson(string text)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                using (FileStream stream = new FileStream(file_result_path, FileMode.Create, FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine(text);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as ReadJson but for the result file: an empty string means missing or unreadable.
        /// </summary>
        public string ReadResultJson()
        {
            string json = string.Empty;
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                if (!File.Exists(file_result_path))
                {
                    return json;
                }
                using (FileStream stream = new FileStream(file_result_path, FileMode.Open, FileAccess.Read))
                using (StreamReader reader = new StreamReader(stream))
                {
                    json = reader.ReadToEnd();
                }
            }
            catch (Exception) { }
            return json;
        }
    }
}
