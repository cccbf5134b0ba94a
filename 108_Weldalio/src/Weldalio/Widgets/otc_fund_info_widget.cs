/*
 * Shows a fixed table of fund facts for the current security and fills it from two asynchronous
 * sources. Setting Security or starting the data feed calls DoRequest. DoRequest runs an
 * info-server XML request and a daily candle request in parallel, merges their string dictionaries
 * and passes the result to ShowRequestData. The layout is built once from fundInfos, and each
 * non-null entry keeps the value TextBlock that ShowRequestData later fills by looking up the
 * entry's Key. The selected security lives in _security and is checked again after the awaits, so
 * replies for a previously selected security are dropped.
 */
using Weldalio.Api;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using RightArgs = Weldalio.Core.RightArgs;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One display row: Name is the label, Key selects the value in the merged dictionary, and
    /// ValueTextBox is filled in when the row is built.
    /// </summary>
    class OtcFundInfo
    {
        public string Name { get; set; }
        public string Key { get; set; }

        /// <summary>
        /// Set only for rows whose colour depends on a quote value; ShowRequestData passes the
        /// row's numeric text under this field to the colour converter.
        /// </summary>
        public Field FieldValue;

        public TextBlock ValueTextBox { get; set; }

        public FieldValueColor FieldColor = FieldValueColor.PriceColor;
    }
    public class OtcFundInfoWidget : Widget, ISecuritySettable
    {
        private DockPanel MainDoc;

        public override bool isLogicSealMember { get { return false; } set { } }

        public Security Security
        {
            get => _security;
            set
            {
                // Assigning the same security or a bad one does nothing, so no request is sent; a
                // new valid security starts a fresh DoRequest.
                if (_security == value || Security.IsNullOrBad(value))
                {
                    return;
                }

                _security = value;

                DoRequest();
            }
        }

        /// <summary>
        /// Display order of the rows, where a null entry becomes a separator line. The four 日K-
        /// keys are the ones RequestCanldeData writes, and the rest can only come from the parsed
        /// XML file, so each Key must match what those parsers produce.
        /// </summary>
        private readonly List<OtcFundInfo> fundInfos = new List<OtcFundInfo> {
                new OtcFundInfo { Name = "最新日期",Key = "日K-最新日期"},
                new OtcFundInfo { Name = "最新净值",Key = "日K-最新净值"},
                null,
                new OtcFundInfo { Name = "涨跌",Key = "日K-涨跌",FieldValue = QuoteFields.rise_amount,FieldColor = FieldValueColor.RiseAmountColor},
                new OtcFundInfo { Name = "涨幅",Key = "日K-涨幅",FieldValue = QuoteFields.rise_percentage,FieldColor = FieldValueColor.RiseAmountColor},
                null,
                new OtcFundInfo { Name = "基金类型",Key = "基金类型"},
                new OtcFundInfo { Name = "产品类型",Key = "投资类型"},
                new OtcFundInfo { Name = "申购状态",Key = "申购状态"},
                new OtcFundInfo { Name = "赎回状态",Key = "赎回状态"},
                new OtcFundInfo { Name = "最近份额",Key = "基金规模"},
                new OtcFundInfo { Name = "基金经理",Key = "基金经理"},
                new OtcFundInfo { Name = "基金公司",Key = "基金公司"},
            };

        /// <summary>
        /// Starts as BadSecurity, so DoRequest returns at once until a valid security is assigned.
        /// </summary>
        private Security _security = Security.BadSecurity;

        /// <summary>
        /// Fields asked of the candle request; only date_time and close are read from the reply.
        /// </summary>
        private List<Field> RequestList = new List<Field>()
        {
            QuoteFields.date_time,
            QuoteFields.open,
            QuoteFields.close
        };

        private RightArgs right_opt = new RightArgs { Status = RightStatus.None, IsVolumeExclude = false };
        private Period candle_period = Periods.day;

        public OtcFundInfoWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Building the layout here means every row's ValueTextBox exists before any request
            // can complete.
            this.Child = CreateDefaultLayout();

        }


        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Re-requests data for the current security; nothing happens if none is valid yet.
            DoRequest();
        }

        public override void StopDataFeed()
        {

        }

        public UserControl CreateDefaultLayout()
        {
            UserControl user_control = new UserControl();
            user_control.SetDefaultFontConfig();
            CreateMainDocLayout();
            ScrollViewer scrollView = new ScrollViewer
            {
                Content = MainDoc,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            user_control.Content = scrollView;
            return user_control;
        }

        private void CreateMainDocLayout()
        {
            // The guard keeps the existing panel, whose TextBlocks the fundInfos entries already
            // reference, instead of building a second set.
            if (MainDoc != null)
            {
                return;
            }
            MainDoc = new DockPanel();

            foreach (var info in fundInfos)
            {
                if (info == null)
                {
                    DockPanel doc = CreateLineDockPanel();
                    MainDoc.AddChild(doc, Dock.Top);
                }
                else
                {
                    DockPanel doc = CreateRowDockPanel(info);
                    MainDoc.AddChild(doc, Dock.Top);
                }
            }

        }

        /// <summary>
        /// Builds a row with the label docked left and the value docked right, and links the value
        /// TextBlock to the entry.
        /// </summary>
        private DockPanel CreateRowDockPanel(OtcFundInfo info = null)
        {
            DockPanel leftDoc = CreateTextDockPanel(Dock.Left);
            DockPanel rightDoc = CreateTextDockPanel(Dock.Right);

            // LastChildFill is off, so the value stays at the right edge instead of stretching
            // across the middle.
            DockPanel doc = new DockPanel { LastChildFill = false };

            doc.AddChild(leftDoc, Dock.Left);
            doc.AddChild(rightDoc, Dock.Right);

            if (info != null)
            {
                var left_text = leftDoc.Children[0] as TextBlock;
                var right_text = rightDoc.Children[0] as TextBlock;
                if (left_text != null && rightDoc != null)
                {
                    left_text.Text = info.Name;
                    // Storing the TextBlock on the entry is how ShowRequestData later finds where
                    // to write this row's value.
                    info.ValueTextBox = right_text;
                }
            }

            return doc;
        }

        private DockPanel CreateLineDockPanel()
        {
            DockPanel doc = new DockPanel { LastChildFill = true };
            Separator separator = new Separator();
            separator.SetBackgroundKey(UI.BrushKeys.L1);
            doc.Children.Add(separator);
            return doc;
        }

        private DockPanel CreateTextDockPanel(Dock dock)
        {
            DockPanel text_doc = new DockPanel();

            // Each text starts as "--", the same placeholder SetTextBlockValue uses for missing
            // values.
            var text = new TextBlock { Text = "--", VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(1.0) };
            text.MaxWidth = 180.0;
            text.Margin = new Thickness(4.0, 0.0, 4.0, 0.0);
            text.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Default));

            text_doc.AddChild(text, dock);

            DockPanel.SetDock(text_doc, dock);

            return text_doc;
        }

        private void SetTextBlockValue(TextBlock text_block, string name, string text)
        {
            // Null, empty or whitespace values show as "--", and the tooltip joins label and shown
            // text; for example, label 基金经理 with an empty value gives the tooltip "基金经理 --".
            if (string.IsNullOrWhiteSpace(text))
            {
                text = "--";
            }
            text_block.Text = text;
            text_block.ToolTip = name + " " + text;
        }

        private async void DoRequest()
        {
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            StopDataFeed();

            // A snapshot of the security, so a reply can be recognised as stale once the awaits
            // finish.
            var request_security = _security;
            var tasks = new List<Task<Dictionary<string, string>>>
            {
                RequestInfo(),
                RequestCanldeData()
            };

            // Both requests run at the same time. RequestCanldeData logs its own exceptions, and
            // Request and DealWithDataToDictionary return empty dictionaries on a bad reply or a
            // parse error.
            var arrays = await Task.WhenAll(tasks);
            // If the security changed while the requests were running, the merged data belongs to
            // the old one and is discarded.
            if (request_security != _security)
            {
                return;
            }
            var dic = new Dictionary<string, string>();
            foreach (var array in arrays)
            {
                // Unions the two dictionaries. ToDictionary throws if both contain the same key,
                // so their key sets must stay disjoint.
                dic = dic.Concat(array).ToDictionary(k => k.Key, v => v.Value);
            }

            ShowRequestData(dic);
        }

        private void ShowRequestData(Dictionary<string, string> dic)
        {
            // The first pass collects the values the colour converter needs. For rows with a
            // FieldValue it stores the text with '%' removed, so "+1.25%" becomes "+1.25"; a
            // missing key stores null.
            Dictionary<Field, object> obj_dic = new Dictionary<Field, object>();
            foreach (var info in fundInfos)
            {
                if (info != null && info.FieldValue != null)
                {
                    dic.TryGetValue(info.Key, out string value);
                    obj_dic[info.FieldValue] = value?.Replace("%", "");
                }
            }

            // The second pass writes every row, including rows missing from the data, which show
            // "--". It then recolours each row from the security, the row's field and the values
            // from the first pass.
            foreach (var info in fundInfos)
            {
                if (info?.ValueTextBox != null)
                {
                    dic.TryGetValue(info.Key, out string value);
                    SetTextBlockValue(info.ValueTextBox, info.Name, value);
                    info.ValueTextBox.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, info.FieldValue, obj_dic, info.FieldColor, FieldColorKeyCoverter.ConvertStatus.DarkMode));
                }
            }
        }


        private async Task<Dictionary<string, string>> RequestInfo()
        {
            // A relative path built from the security code; Request fetches the file and parses it
            // into a dictionary.
            string request_url = $"Base/clientfund/{Security.Code}/fundinfo.xml";
            return await Request(request_url);
        }



        /// <summary>
        /// Derives the latest date, the latest close and the change against the previous close from
        /// daily candles. If the reply is for a different security or an exception occurs, it
        /// returns an empty dictionary.
        /// </summary>
        private async Task<Dictionary<string, string>> RequestCanldeData()
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                var rsp2_v2 = await Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, candle_period, 1, "0", WeldalioHelper.ConverListFiled(RequestList), right_opt);
                // Replies that are not for the security now selected fall through to the empty
                // dictionary at the end.
                if (IsRequestInfoIsCurSecurity(rsp2_v2))
                {
                    // Converts the reply on a thread-pool thread.
                    var datas = await Task.Run(() => new CandleReplyDataV2(rsp2_v2, candle_period));
                    if (datas.data != null && datas.data.Count > 0)
                    {
                        // Newest bar first: index 0 supplies the latest date and close, index 1
                        // the previous close, and the loop stops there. With only one bar the
                        // change keys are never written, so those rows show "--".
                        List<Dictionary<Field, FieldValue>> list = datas.data.OrderByDescending(item => item[QuoteFields.date_time]).ToList();
                        double pre_close = 0, close = 0;
                        for (int i = 0; i < list.Count; i++)
                        {
                            Dictionary<Field, FieldValue> dictionary = list[i];
                            if (i == 0)
                            {
                                dic["日K-最新日期"] = dictionary[QuoteFields.date_time].ToString();
                                dic["日K-最新净值"] = dictionary[QuoteFields.close].ToString();
                                pre_close = dictionary[QuoteFields.close].ValueAsDouble();
                            }
                            else
                            {
                                close = dictionary[QuoteFields.close].ValueAsDouble();

                                // The arguments are the newest close followed by the previous
                                // close, which fill make_summary_value's close and pre_close
                                // parameters in that order. For example, 1.05 and 1.00 give 涨幅
                                // "+5.00%" and 涨跌 "+0.05".
                                dic["日K-涨幅"] = make_summary_value("涨幅", pre_close, close);
                                dic["日K-涨跌"] = make_summary_value("涨跌", pre_close, close);
                                break;
                            }
                        }
                    }

                    return dic;
                }

            }
            catch (Exception ex)
            {
                // Failures are reported to APM, and the method then returns an empty dictionary so
                // the merge in DoRequest still goes ahead.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(OtcFundInfoWidget),
                    Business = nameof(RequestCanldeData),
                    Message = "拿K线自己算涨跌，最新日期等数据",
                }, ex);

            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// 涨幅 gives the change as a two-decimal percentage of pre_close, and 涨跌 gives the decimal
        /// difference; any other summary returns "--". Positive results get a leading '+', while
        /// negatives carry their own '-'.
        /// </summary>
        public string make_summary_value(string summary, double close, double pre_close)
        {
            string result = "--";
            switch (summary)
            {
                case "涨幅":
                    // A zero pre_close makes this infinite, or NaN when close is also zero. NaN
                    // fails all three comparisons below and yields "--".
                    double change_rate = (close - pre_close) / pre_close;
                    if (change_rate > 0)
                    {
                        result = "+" + (change_rate * 100).ToString("F2") + "%";
                    }
                    else if (change_rate < 0)
                    {
                        result = (change_rate * 100).ToString("F2") + "%";
                    }
                    else if (change_rate == 0)
                    {
                        result = (change_rate * 100).ToString("F2") + "%";
                    }
                    else
                    {
                        result = "--";
                    }
                    break;
                case "涨跌":
                    // Subtracting as decimals keeps floating-point noise out of the printed
                    // difference: 1.05 - 1.00 prints as 0.05.
                    decimal closedecimal = new decimal(close);
                    decimal preclosedecimal = new decimal(pre_close);
                    decimal change_rose = closedecimal - preclosedecimal;
                    result = change_rose > 0 ? "+" + change_rose : change_rose <= 0 ? change_rose.ToString() : "--";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns true when any response was requested for the security selected now; an empty
        /// sequence gives false.
        /// </summary>
        private bool IsRequestInfoIsCurSecurity(IEnumerable<DataResponseV2> responses)
        {
            // true 为 当前选中的标的返回数据
            bool b = false;
            foreach (DataResponseV2 item in responses)
            {
                if (item.requestSecurity == _security)
                {
                    b = true;
                    break;
                }
            }
            return b;
        }

        private async Task<Dictionary<string, string>> Request(string request_url)
        {
            // A bad reply yields an empty dictionary instead of an exception.
            var respond = await Sdk.NewProtocol.DataCenter.RequestInfoServerFileV2(request_url);
            if (!respond.IsBad)
            {
                InfoServerFileReplyData datas = new InfoServerFileReplyData(respond);
                return DealWithDataToDictionary(datas.data);
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Flattens the listctrl body of the XML reply into string pairs. A missing body node or
        /// any exception yields an empty dictionary, and exceptions are also reported to APM.
        /// </summary>
        private Dictionary<string, string> DealWithDataToDictionary(string data)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>() { };
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With the resolver cleared, the parser does not fetch external DTDs or entities
                // referenced by the document.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(data);
                XmlNode xmlRead = xmlDoc.SelectSingleNode("comm_ctrl/listctrl_1/listctrl_body");
                string column1_data = "", column2_data = "";
                if (xmlRead != null)
                {
                    var nodeList = xmlRead.SelectNodes("row_item");
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        var cellList = nodeList[i].SelectNodes("cell");
                        int count = cellList.Count;
                        // Two cells form a plain key/value pair.
                        if (count == 2)
                        {
                            // A cell without a val attribute throws here; the catch below then
                            // discards every entry read from the file.
                            string key = cellList[0].Attributes["val"].Value.ToString();
                            string value = cellList[1].Attributes["val"].Value.ToString();
                            dictionary[key] = value;
                        }
                        else if (count == 3)
                        {
                            // With three cells, row 0 is a header naming two columns, and each
                            // later row yields two entries keyed by row name, '-' and column name.
                            // For example, header (_, A, B) followed by row (X, 1, 2) gives X-A=1
                            // and X-B=2.
                            if (i == 0)
                            {
                                column1_data = cellList[1].Attributes["val"].Value.ToString();
                                column2_data = cellList[2].Attributes["val"].Value.ToString();
                            }
                            else
                            {
                                string key1 = cellList[0].Attributes["val"].Value.ToString() + "-" + column1_data;
                                string value1 = cellList[1].Attributes["val"].Value.ToString();

                                string key2 = cellList[0].Attributes["val"].Value.ToString() + "-" + column2_data;
                                string value2 = cellList[2].Attributes["val"].Value.ToString();

                                dictionary[key1] = value1;
                                dictionary[key2] = value2;
                            }
                        }
                        else
                        {
                            // Any other cell count ends parsing, and entries read so far are kept.
                            break;
                        }
                    }
                    return dictionary;
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(OtcFundInfoWidget),
                    Business = "DealWithDataToDictionary",
                }, ex);
            }
            return new Dictionary<string, string>();
        }
    }
}
