/*
 * Draws intraday fund-flow lines for 沪股通 and 深股通, and lays closure notices read from an XML file
 * over the chart. Startup creates a one-minute System.Timers.Timer and also runs DoRequest once
 * right away. Each DoRequest awaits the trade date, then on the UI thread updates the date label
 * and fires RequestXml. It then sets that date on packs that accept it and awaits StartAsync. The
 * XML reply goes through handle_request_data, handleUIdata and ParseReasons/FindReason into
 * HSGTSpecialTemplate.UpdateReasonLabel, which fills a panel stacked over the chart. Startup and
 * shutdown share the timer field, and each stops the old timer before dropping it.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Weldalio.Widgets.Analysis.Piplines;
using System.Windows.Media;

namespace Weldalio.Widgets.Charting
{
    public class OffshoreFundsDrawing : ChartPack
    {
        private DateTimeAxis axisX;
        private PolyLineSeriesVisual lineSeries;
        private PolyLineSeriesVisual lineSeries2;
        private ContinuousAxis axisY;
        /// <summary>
        /// Date label in the header. The first AddLabel call creates it and later calls reuse it,
        /// so the header never gets a second one.
        /// </summary>
        private Label la;
        /// <summary>
        /// Polling timer. The instance made in the constructor is never started: OnStartup replaces
        /// it with a one-minute timer, and OnShutDown sets it to null.
        /// </summary>
        private Timer timer;
        public OffshoreFundsDrawing()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}", null),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true
            };

            lineSeries = new PolyLineSeriesVisual
            {
                Name = "沪股通",
                BrushKey = BrushKeys.Orange6,
                SeriesType = QuoteFields.hgt_money
            };

            lineSeries2 = new PolyLineSeriesVisual
            {
                Name = "深股通",
                BrushKey = BrushKeys.DarkBlue8,
                SeriesType = QuoteFields.sgt_money
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:0.##}亿", null),
                ShowGridLine = true,
                SplitNum = 4
            };

            timer = new Timer();

            Name = "境外资金";

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(new OffShoreFundPack(new SeriesVisual[] { lineSeries, lineSeries2 }));

            var chartTemplate = new HSGTSpecialTemplate(this);
            chartTemplate.Description = "沪深港通资金流向表明外资对A股的青睐程度。若资金大幅流入，表明外资进场吸纳筹码；反之则表示外资出逃，需保持谨慎。\n"
                    + "净流入 = 当日限额 - 当日余额\n"
                    + "净流入包含成交净买额和申报未成交两部分";
            chartTemplate.HeaderTemplate = new DefaultDataHeaderTemplate(this)
            {
                Margin = new Thickness(5, 4, 0, 0),
                Interval = 8
            };
            // ChartTemplate has to be an HSGTSpecialTemplate, because AddLabel and handleUIdata
            // cast it to that type to reach its header and its reason panel.
            ChartTemplate = chartTemplate;

            // Tick marks on the time axis at 9:10, 10:30, 11:30, 14:00 and 15:00.
            AddResponsePipline(new XAxisNormalTimeLine(axisX)
            {
                TimeOffsetSplits = new List<TimeOffset>()
                {
                    new TimeOffset(9,10),
                    new TimeOffset(10,30),
                    new TimeOffset(11,30),
                    new TimeOffset(14, 0),
                    new TimeOffset(15, 0),
                }
            });
            AddResponsePipline(new DataHeaderDefaultPipline());
            OnStartup += OffshoreFundsDrawing_OnStartup;
            OnShutDown += OffshoreFundsDrawing_OnShutDown;
            OnMarketChanged += OffshoreFundsDrawing_OnMarketChanged;
        }

        private void OffshoreFundsDrawing_OnMarketChanged(ChartPack arg1, string arg2)
        {
            // The feed restarts only while the chart is visible. A hidden chart's feed is left as
            // it is when the market changes.
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        private void OffshoreFundsDrawing_OnShutDown(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // Stopping and nulling the timer ends the one-minute polling. A later startup builds a
            // new timer.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        private async void OffshoreFundsDrawing_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // Without this, a repeated startup would leave the previous timer running beside the
            // new one, and every request would be sent twice.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            // 1000 * 60 ms = 60000 ms, so DoRequest runs again every minute.
            this.timer = new Timer(1000 * 60);
            // Elapsed fires on a thread-pool thread, which is why DoRequest sends its UI work
            // through the Dispatcher.
            this.timer.Elapsed += async (sender, e) =>
            {
                try
                {
                    await DoRequest(packs);
                }
                catch (Exception)
                {
                    // 在应用层只抓取异常，防止退出程序
                }
            };
            this.timer.Start();

            // The first load runs now instead of waiting a full minute for the first Elapsed
            // event.
            await DoRequest(packs);
        }

        /// <summary>
        /// Wraps the text in full-width parentheses, so "X" shows as "（X）". The first call builds
        /// the label, colours it with the brush key and docks it left in the header's dock_main.
        /// That touches the header directly, so the first call must run on the UI thread. Later
        /// calls only replace the text through the Dispatcher and ignore the brush key.
        /// </summary>
        public void AddLabel(string brushkeys, string datetime)
        {
            if (la == null)
            {
                la = new Label();
                la.Content = "（" + datetime + "）";
                la.SetForegroundKey(brushkeys);
                ((this.ChartTemplate as HSGTSpecialTemplate).HeaderTemplate as DefaultDataHeaderTemplate).dock_main.AddChild(la, Dock.Left);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    la.Content = "（" + datetime + "）";
                }));
            }
        }

        /// <summary>
        /// The order matters. The trade date is awaited first because both the label and the packs'
        /// Datetime need it. StartAsync is awaited last, after every settable pack has been given
        /// that date.
        /// </summary>
        private async Task DoRequest(IEnumerable<SeriesPackBase> packs)
        {
            //1、获取交易日期
            var tradeTime = await BusinessDataExtension.RequestTradeTime();
            var dateTime = tradeTime;
            // Invoke blocks until the label is updated and RequestXml has started. RequestXml is
            // async void, so the closure XML arrives later and DoRequest does not wait for it.
            this.Dispatcher.Invoke(new Action(() =>
            {
                AddLabel(BrushKeys.DataFieldValue, dateTime.ToString("yyyyMMdd"));
                RequestXml();
            }));

            //2、给数据系列设置时间
            foreach (var pack in packs)
            {
                // Only packs that implement IDatetimeSettable get the date. Other packs go to
                // StartAsync unchanged.
                var settable = pack as IDatetimeSettable;
                if (settable != null)
                    settable.Datetime = dateTime;
            }
            //3、发送请求
            await StartAsync(packs);
        }

        private async void RequestXml()
        {
            // Runs on every DoRequest, so the closure notices refresh once a minute along with the
            // chart.
            var data = await NewProtocol.DataCenter.RequestInfoServerFileV2("/zx/hsgt.xml");
            handle_request_data( data );
        }

        private void handle_request_data( DataResponseV2 rsp_v2 )
        {
            rsp_v2.requestInfo = "hk_connect"; // 设置hq_request_type，以便通过它获取请求一些相关的参数，如请求类型对应的xml请求匹配文件名

            InfoServerFileReplyData reply_data = new InfoServerFileReplyData( rsp_v2 );// 通过InfoServerFileReplyData获取请求相关的参数， 如请求类型hq_request_type、请求数据和请求Token

            try
            {
                // Both branches end in handleUIdata running on the UI thread. A background caller
                // is marshalled through Dispatcher.Invoke, and a UI-thread caller calls it
                // directly.
                if ( System.Threading.Thread.CurrentThread.IsBackground )
                    Dispatcher.Invoke( new Action<InfoServerFileReplyData>( handleUIdata), reply_data );
                else
                    handleUIdata( reply_data );
            }
            catch ( Exception )
            {
                // 在应用层只抓取异常，防止退出程序
            }
        }
        /// <summary>
        /// An empty reply returns before parsing and leaves the notices already on screen. A
        /// non-empty reply replaces them. If the XML or its parsing throws, the exception is
        /// swallowed here and the old notices also stay.
        /// </summary>
        public void handleUIdata( InfoServerFileReplyData reply_data )
        {
            try
            {
                string str_xml_data = reply_data.data;
                if ( string.IsNullOrEmpty( str_xml_data ) )
                    return;

                List<string> arr = ParseReasons( str_xml_data );
                // The result is applied through the Dispatcher, so the reason panel changes on the
                // UI thread whichever thread reached this method.
                Dispatcher.Invoke( new Action( () =>
                {
                    (this.ChartTemplate as HSGTSpecialTemplate).UpdateReasonLabel(arr.ToArray());
                }));
            }
            catch ( Exception )
            {
            }
        }
        /// <summary>
        /// The closure lines of the Stock Connect closure file (/zx/hsgt.xml): one a record that
        /// describes a closure (NorthLgtToday draws them too).
        /// </summary>
        public static List<string> ParseReasons( string str_xml_data )
        {
                XmlDocument xmlDoc = new XmlDocument();
                // LoadXml throws XmlException on malformed text. ParseReasons does not catch it,
                // so handleUIdata's catch decides what happens.
                xmlDoc.LoadXml( str_xml_data );

                //1、提取market数据
                string parser_path_record = "//record";//这里需要注意的是，路径的//前面不能有空格

                // "//record" matches record elements at any depth, in document order, so the
                // output lines keep the file's order.
                XmlNodeList xml_rcrods = xmlDoc.SelectNodes( parser_path_record );
                List<string> arr = new List<string>();
                foreach ( XmlNode node_record in xml_rcrods )
                {
                    // Each record adds zero or one line. For example, three records where one has
                    // tradetype "1" and one has a market other than sh or sz produce a single
                    // line.
                    FindReason( node_record, ref arr );
                }
                return arr;
        }
        /// <summary>
        /// 沪股通,深股通选择性的显示
        /// </summary>
        /// <param name="record"></param>
        /// <param name="arr"></param>
        private static void FindReason( XmlNode record, ref List<string> arr )
        {
            // The "./tradetype" path is relative to the record, so each record is decided by its
            // own tradetype.
            if ( record.SelectSingleNode("./tradetype").InnerText == "1" )
                return;
            //2、获取原因字符串
            string reason = record.SelectSingleNode("./reason").InnerText;
            //3、获取市场字符串
            string market = record.SelectSingleNode("./market").InnerText;

            //休市，经过分拆，sh一定是沪股通，sz是深股通
            if ( market == "sh" )
            {
                // For example, market "sh" with reason "R" adds "沪股通休市（R）", and an empty reason
                // adds just "沪股通休市". Each record needs tradetype, reason and market children:
                // SelectSingleNode returns null for a missing child, InnerText then throws, and
                // handleUIdata's catch drops the whole update.
                if ( string.IsNullOrEmpty(reason) )
                    arr.Add( "沪股通休市" );
                else arr.Add( string.Format("沪股通休市（{0}）", reason) );
            }
            else if ( market == "sz" )
            {
                // Same as the sh branch but with the 深股通 text. Records whose market is neither
                // "sh" nor "sz" add nothing.
                if ( string.IsNullOrEmpty( reason ) )
                    arr.Add( "深股通休市" );
                else arr.Add( string.Format( "深股通休市（{0}）", reason ) );
            }
        }
    }
    /// <summary>
    /// Builds the layout: the header and the chart are docked top to bottom, and the close-reason
    /// panel and the optional help text share the same Grid cell so they sit over the chart.
    /// </summary>
    public class HSGTSpecialTemplate: DefaultChartTemplate
    {
        public Label help_button;
        ModuleBlock moduleBlock;
        Grid grid_drawing;
        //关闭原因
        StackPanel close_reason;
        public HSGTSpecialTemplate( ChartPack chart ) : base( chart )
        {
            this.help_button = new Label
            {
                Focusable = false,
                Width = 17,
                Height = 17,
                Visibility = Visibility.Collapsed
            };
            this.grid_drawing = new Grid();
            close_reason = new StackPanel( );
            close_reason.HorizontalAlignment = HorizontalAlignment.Center;
            close_reason.VerticalAlignment = VerticalAlignment.Center;   
            close_reason.IsEnabled = false;
        }

        public override string TemplateName
        {
            get { return "境外资金模板"; }
        }

        public override FrameworkElement CreateLayout()
        {
            Grid grid = new Grid();

            DockPanel dock_main = new DockPanel();

            var labels = new List<Label>();
            if (this.HeaderTemplate != null)
            {
                foreach (var s in this.Chart.Components.SeriesCollection)
                {
                    AddSeriesLabel(s);
                }
                dock_main.AddChild(this.HeaderTemplate, Dock.Top);
            }
            dock_main.AddChild(this.Chart, Dock.Top);

            // The dock panel is added first, so close_reason, added after it to the same cell,
            // draws on top of the chart.
            grid_drawing.Children.Add(dock_main);
            grid_drawing.Children.Add(close_reason);

            // help_button becomes visible only here. With no description it stays collapsed, desc
            // is never created and no click handler is attached.
            if (!string.IsNullOrEmpty(Description))
            {
                help_button.Visibility = Visibility.Visible;
                help_button.Content = new WeldalioIcon("DrawingGroup.About");
                labels.Add(help_button);
                desc = UIExtension.CreateIndexDesc(Description);
                help_button.MouseLeftButtonDown += (sender, e) => helpButtonMouseDown();
                desc.Visibility = Visibility.Collapsed;
                grid_drawing.Children.Add(desc);
            }

            // Turns the "40" and "41" markers in the chart name into full-width parentheses, so
            // "A40B41" becomes "A（B）". Every occurrence is replaced. "境外资金" has no markers, so its
            // title stays as it is.
            moduleBlock = new ModuleBlock(this.Chart.Name.Replace("40","（").Replace("41","）"), grid_drawing, labels.ToArray());
            grid.Children.Add(moduleBlock);
            UIExtension.CreateBorder();

            return grid;
        }

        /// <summary>
        /// Swaps the chart and the description. desc's state is read before either line changes it,
        /// so a visible description hides itself and shows the chart, and the reverse. This is
        /// reached through the click handler from CreateLayout, the only place here that sets desc.
        /// </summary>
        public void helpButtonMouseDown()
        {
            Chart.Visibility = desc.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            desc.Visibility = desc.IsVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        public void ModifyLabelName(string old_name, string new_name)
        {
            if (this.HeaderTemplate != null)
            {
                this.HeaderTemplate.ChangeHeader(old_name, new_name);
            }
        }
        /// <summary>
        /// Clears the panel first, so an empty array removes every shown notice. Otherwise it
        /// stacks, top to bottom, the server date as yyyyMMdd (when showDate is true) and one
        /// centred line per reason; one reason gives two lines. It must run on the UI thread, which
        /// handleUIdata ensures.
        /// </summary>
        public void UpdateReasonLabel(string[] arr, bool showDate = true)
        {
            close_reason.Children.Clear();
            if ( arr.Length < 1 )
                return;
            //默认显示日期
            if (showDate)
            {
                // This date comes from the server time, while the label made by AddLabel shows the
                // requested trade date.
                string nowTimeStr = DataCenter.Current.ServerTimeV2.ToString("yyyyMMdd");
                var time = new TextBlock() { Text = nowTimeStr, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
                close_reason.Children.Add(time);
            }
            foreach ( var s in arr )
            {
                var item = new TextBlock(){Text=s, VerticalAlignment=VerticalAlignment.Center, HorizontalAlignment=HorizontalAlignment.Center};
                close_reason.Children.Add( item );
            }
        }
    }
}
