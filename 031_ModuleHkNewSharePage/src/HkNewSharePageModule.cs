/*
 * Exports a view module whose widget stacks two security grids: listed new shares in the top half
 * and unlisted ones in the bottom half. StartDataFeed resets both halves and calls DoRequest,
 * which sends one HTTP request per half. Each reply is parsed by CalcData into a security list
 * (List1 or List2) and per-security field values, which are handed to the matching grid. On
 * failure or an empty list, a tip panel replaces that grid. The lists are also read by the
 * security setter, and focus in either half sets the info panel name on the nearest parent that
 * accepts it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Imaging;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.UI.Controls;

namespace Module.HkNewSharePage
{
    /// <summary>
    /// Exported through MEF as a ViewableModule, so the host finds this module by composition
    /// rather than by direct construction.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class HkNewSharePageModule : ViewableModule
    {
        public HkNewSharePageModule()
        {
        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.HkNewSharePage;
            }
        }

        /// <summary>
        /// Each call builds a new widget tied to this module; widgets share no state with each
        /// other.
        /// </summary>
        public override Widget CreateWidget()
        {
            HkNewSharePageWidget hnsp = new HkNewSharePageWidget(this);
            return hnsp;
        }
    }

    public class HkNewSharePageWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// StrTip1 is shown when a request fails; StrTip2 is shown when a reply parses to zero
        /// securities.
        /// </summary>
        private string StrTip1 = "小花正在为您更新数据，请稍后查看";
        private string StrTip2 = "近期暂无新股";
        /// <summary>
        /// MakePanel first gives the title blocks their labels, and the reply handlers then
        /// overwrite them with a label plus count.
        /// </summary>
        private TextBlock TitleBlock1 = new TextBlock() { Padding = new Thickness(10, 2, 0, 2) };
        private TextBlock TitleBlock2 = new TextBlock() { Padding = new Thickness(10, 2, 0, 2) };
        /// <summary>
        /// The no-result panels start collapsed and are placed in the same grid rows as the two
        /// docks, so showing one covers its grid.
        /// </summary>
        private DockPanel NoResultPanel1 = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Collapsed };
        private TextBlock NoResultTextBlock1 = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };
        private DockPanel NoResultPanel2 = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Collapsed };
        private TextBlock NoResultTextBlock2 = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };
        public Widget SecondaryWidget;
        public Widget UnlistedWidget;
        /// <summary>
        /// List1 and List2 are filled through ref by CalcData and cleared at the start of each
        /// DoRequest. Membership in them decides which info panel the security setter selects.
        /// </summary>
        List<Security> List1 = new List<Security>();
        List<Security> List2 = new List<Security>();
        Security _security = Security.BadSecurity;
        Grid MainGrid = new Grid();
        /// <summary>
        /// The requestors are kept only so that StopDataFeed can cancel them.
        /// </summary>
        private Requestor requestor1;
        private Requestor requestor2;

        /// <summary>
        /// The interface property forwards to the public security property, so both paths run the
        /// same checks.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get { return _security; }
            set
            {
                // A bad value, the current value, or a hidden widget leaves _security unchanged. A
                // good new value found in neither list is still stored, but no info panel is
                // chosen. For example, a security found in List2 selects UnlistedInfos and then
                // becomes current.
                if (Security.IsGood(value) && !value.Equals(_security) && this.IsVisible)
                {
                    if (List1.Contains(value))
                    {
                        SetRightIfos(InfosNames.DiyChartGroup);
                    }
                    else if (List2.Contains(value))
                    {
                        SetRightIfos(InfosNames.UnlistedInfos);
                    }
                    _security = value;
                }

            }
        }

        /// <summary>
        /// Builds the layout as one column and two star rows of weight 50 each, so each half gets
        /// an equal share of the height.
        /// </summary>
        public HkNewSharePageWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            //界面GridColumn
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            //界面GridRows
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });  //1st
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });  //2st


            DockPanel FirstMarketDock = new DockPanel();
            Grid.SetRow(FirstMarketDock, 0);

            DockPanel TitlePanel1 = MakePanel("已上市股票", TitleBlock1);

            Border Border1 = new Border();
            // The listed grid comes from the SecurityGrid module. It is set to the secondary stock
            // pool, the F10 function and a board type, and is sorted by turnover rate descending
            // by default.
            SecondaryWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (SecondaryWidget as IBlockSettable).block = Blocks.SecondaryStockPool;
            (SecondaryWidget as IFunctionSettable).weldalio_func = weldalio_function.F10;
            (SecondaryWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.cw_can_add_hk));
            (SecondaryWidget as IBoardTypeSettable).SetDefaultFields(QuoteField.turnover_rate, sort_order.descending);
            SecondaryWidget.CastGroup = WidgetGroups.InLayout;
            SecondaryWidget.Name = "次新股";
            Border1.Child = SecondaryWidget;
            Border1.GotFocus += new RoutedEventHandler(Border1_GotFocus);
            FirstMarketDock.AddChild(TitlePanel1, Dock.Top);
            FirstMarketDock.AddChild(Border1, Dock.Top);


            DockPanel SecondMarketDock = new DockPanel();
            Grid.SetRow(SecondMarketDock, 1);

            DockPanel TitlePanel2 = this.MakePanel("未上市股票", TitleBlock2);
            Border Border2 = new Border();
            // The unlisted grid uses the unlisted stock pool and another board type, and is sorted
            // ascending by QuoteField.SGR.
            UnlistedWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (UnlistedWidget as IBlockSettable).block = Blocks.UnlistedStockPool;
            (UnlistedWidget as IFunctionSettable).weldalio_func = weldalio_function.F10;
            (UnlistedWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.special_can_add_hk));
            (UnlistedWidget as IBoardTypeSettable).SetDefaultFields(QuoteField.SGR, sort_order.ascending);
            UnlistedWidget.CastGroup = WidgetGroups.InLayout;
            UnlistedWidget.Name = "新股发行";
            Border2.Child = UnlistedWidget;

            SecondMarketDock.AddChild(TitlePanel2, Dock.Top);
            SecondMarketDock.AddChild(Border2, Dock.Top);

            MainGrid.Children.Add(FirstMarketDock);
            MainGrid.Children.Add(SecondMarketDock);

            // The tip panels are filled first and then added after the docks, so within each row
            // they draw above the grid when visible.
            InitTipPanle();
            Grid.SetRow(NoResultPanel1, 0);
            Grid.SetRow(NoResultPanel2, 1);
            MainGrid.Children.Add(NoResultPanel2);
            MainGrid.Children.Add(NoResultPanel1);

            Border2.GotFocus += new RoutedEventHandler(Border2_GotFocus);

            //根据主题添加背景
            MainGrid.SetBackgroundKey("Brush.Module");
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout
            {
                Content = MainGrid
            };
        }

        /// <summary>
        /// One BitmapImage from res/no_result.png under the app base directory serves both Image
        /// elements. Any exception during this setup is caught and ignored. If it is thrown while
        /// the image loads, neither panel gets its picture or its text block, though the foreground
        /// keys set before the try still apply.
        /// </summary>
        void InitTipPanle()
        {
            NoResultTextBlock1.SetForegroundKey("Brush.Text");
            NoResultTextBlock2.SetForegroundKey("Brush.Text");
            try
            {
                string image = AppDomain.CurrentDomain.BaseDirectory + "res/no_result.png";
                var BitmapImage = new BitmapImage(new Uri(image));

                var NoResultImg = new Image { Source = BitmapImage };
                var NoResultLabel = new Label { Content = NoResultImg, Height = 150, Width = 180, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
                NoResultPanel1.AddChild(NoResultLabel, Dock.Top);
                NoResultPanel1.AddChild(NoResultTextBlock1, Dock.Top);

                var NoResultImg2 = new Image { Source = BitmapImage };
                var NoResultLabel2 = new Label { Content = NoResultImg2, Height = 150, Width = 180, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
                NoResultPanel2.AddChild(NoResultLabel2, Dock.Top);
                NoResultPanel2.AddChild(NoResultTextBlock2, Dock.Top);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// GotFocus is a routed event, so focus landing anywhere inside the listed grid reaches
        /// this handler.
        /// </summary>
        private void Border1_GotFocus(object sender, RoutedEventArgs e)
        {
            SetRightIfos(Weldalio.Sdk.ModuleModel.InfosNames.DiyChartGroup);
        }
        private void Border2_GotFocus(object sender, RoutedEventArgs e)
        {
            SetRightIfos(Weldalio.Sdk.ModuleModel.InfosNames.UnlistedInfos);
        }

        /// <summary>
        /// Walks up to the nearest ISecuritySettable parent and changes InfosName only if that
        /// parent is also a SetSomeInfos. With no parent, or a parent of another kind, nothing
        /// happens.
        /// </summary>
        private void SetRightIfos(string name)
        {                
            var SetSomeInfosNameWidget = Helpers.get_nearest_parent_with_type<ISecuritySettable>(this);
            if (SetSomeInfosNameWidget != null)
            {
                var Widget = SetSomeInfosNameWidget as SetSomeInfos;
                if (Widget != null)
                {
                    Widget.InfosName = name;
                }
            }
        }

        /// <summary>
        /// Fills the given text block and docks it left inside a new panel that has the control
        /// background key. The same block stays referenced by a field so its text can be updated
        /// later.
        /// </summary>
        DockPanel MakePanel(string str, TextBlock Tblock)
        {
            DockPanel Tpanel = new DockPanel();

            Tblock.Text = str;
            Tblock.SetForegroundKey("Brush.Text");
            DockPanel.SetDock(Tblock, Dock.Left);
            Tpanel.Children.Add(Tblock);
            Tpanel.SetBackgroundKey("Brush.Control");

            return Tpanel;
        }

        /// <summary>
        /// 发送RealTime请求
        /// </summary>
        private void DoRequest()
        {
            // Earlier requestors are cancelled and dropped first, and both lists are emptied, so
            // CalcData appends to empty lists for this round.
            this.StopDataFeed();
            List1.Clear();
            List2.Clear();

            string requestString = string.Empty;
            string requestString1 = string.Empty;
            
            // One endpoint serves the listed new shares and the other the unlisted ones.
            requestString = "http://ai.newshare.example/transfer/newshare/getlaunched";//已上市新股
            requestString1 = "http://ai.newshare.example/transfer/newshare/geturban";//未上市新股


            var RequestArgs = new http_RequestArgs(requestString);
            var req = DataService.Current.Provider.SendRequest(RequestArgs);
            requestor1 = req;

            // Each request gets its own success and failure handlers, so either half can fill,
            // come back empty or fail independently of the other.
            req.DoneUI(this.handle_requestor1);
            req.FailUI(this.handle_faile1);

            var RequestArgs1 = new http_RequestArgs(requestString1);
            var req1 = DataService.Current.Provider.SendRequest(RequestArgs1);
            requestor2 = req1;
            req1.DoneUI(this.handle_requestor2);
            req1.FailUI(this.handle_faile2);
        }

        /// <summary>
        /// A failure shows StrTip1 and hides the listed grid, while the title keeps whatever text
        /// it already had.
        /// </summary>
        private void handle_faile1(Requestor req, FailData data)
        {
            NoResultTextBlock1.Text = StrTip1;
            NoResultPanel1.Visibility = Visibility.Visible;
            SecondaryWidget.Visibility = Visibility.Collapsed;
        }
        private void handle_faile2(Requestor req, FailData data)
        {
            NoResultTextBlock2.Text = StrTip1;
            NoResultPanel2.Visibility = Visibility.Visible;
            UnlistedWidget.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 请求完毕回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="data"></param>
        private void handle_requestor1(Requestor req, ReplyData data)
        {
            // CalcData fills List1 in place through ref and returns the matching field values.
            var RealtimeData = data as http_ReplyData;
            RealtimeReplyData rd = CalcData(RealtimeData.data, ref List1);
            // The count comes from List1 after parsing; for example, 12 parsed items give the
            // label followed by 12.
            TitleBlock1.Text = string.Format("已上市股票 {0} 只", List1.Count.ToString());
            //数据size控制，为0则无数据
            if (List1.Count <= 0)
            {
                // A reply that parses to nothing, including one whose parse failed before any item
                // was added, gets the no-new-shares tip instead of an empty grid.
                NoResultTextBlock1.Text = StrTip2;
                NoResultPanel1.Visibility = Visibility.Visible;
                SecondaryWidget.Visibility = Visibility.Collapsed;
            }
            else
            {
                (SecondaryWidget as ILocalSecuritiesSettable).local_securities = List1;
                (SecondaryWidget as ISetStockPoolDataSettable).StockPoolData = ToCoreReply(rd);
                // The requestor is passed to GC_Timer_Instance only when the grid received data.
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
            }
        }

        private void handle_requestor2(Requestor req, ReplyData data)
        {
            var RealtimeData = data as http_ReplyData;
            RealtimeReplyData rd = CalcData(RealtimeData.data, ref List2);
            // Mirrors the listed handler for the bottom half, using List2 and UnlistedWidget.
            TitleBlock2.Text = string.Format("未上市股票 {0} 只", List2.Count.ToString());
            //数据size控制，为0则无数据
            if (List2.Count <= 0)
            {
                NoResultTextBlock2.Text = StrTip2;
                NoResultPanel2.Visibility = Visibility.Visible;
                UnlistedWidget.Visibility = Visibility.Collapsed;
            }
            else
            {
                (UnlistedWidget as ILocalSecuritiesSettable).local_securities = List2;
                (UnlistedWidget as ISetStockPoolDataSettable).StockPoolData = ToCoreReply(rd);
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
            }
        }


        /// <summary>
        /// Expects a JSON object with "errorcode" and "result"; items are read only when errorcode
        /// renders as "0". Each item adds a Security built from "market" and "stock_code" to list,
        /// plus a row holding field 900014. Any exception is caught, keeping the items added before
        /// it. For example, two items with the same security add two list entries but one row,
        /// because the later row overwrites the earlier one.
        /// </summary>
        private RealtimeReplyData CalcData(string data, ref List<Security> list)
        {
            Dictionary<Security, Dictionary<Field, FieldValue>> rd =
                new Dictionary<Security, Dictionary<Field, FieldValue>>();
            RealtimeReplyData realdata;
            try
            {
                var jarray = JObject.Parse(data);
                var errorcode = jarray["errorcode"];
                string code = errorcode.ToString();
                //针对新数据格式解析
                var resultItems = jarray["result"];



                if (code == "0")
                {
                    foreach (var item in resultItems)
                    {
                        string QuoteCode = item["stock_code"].ToString();
                        string face_all_issue = item["market"].ToString();
                        string riflect = item["industry_ratio"].ToString();
                        // "market" holds an old numeric market id, mapped to the current market; a
                        // value that is not an old id gives the bad market.
                        Market Newmarketid = Market.ParseFromOldID(face_all_issue);
                        Security SecObj = new Security(Newmarketid, new Code(QuoteCode));

                        list.Add(SecObj);

                        var d = new Dictionary<Field, FieldValue>();


                        QuoteField fSGR = QuoteField.FromID(900014);
                        // An empty industry_ratio is stored as "--", so the cell shows a
                        // placeholder rather than a blank.
                        if (riflect=="" || riflect==null)
                        {
                            riflect = "--";
                        }
                        d[fSGR] = new FieldValue(riflect);

                        rd[SecObj] = d;
                    }
                }
            }
            catch (Exception ex)
            {
                string str = ex.ToString();
            }

            // Built even after an error or a non-zero errorcode, in which case it holds only the
            // rows gathered so far, possibly none.
            realdata = new RealtimeReplyData(rd);
            return realdata;
        }

        /// <summary>The grids' pool data takes the core's reply: the same rows with each value unwrapped.</summary>
        private static Weldalio.Core.RealtimeReplyData ToCoreReply(RealtimeReplyData reply)
        {
            // Keeps every security and field key unchanged and replaces each FieldValue with its
            // inner value, the form the grids' pool data accepts.
            return new Weldalio.Core.RealtimeReplyData(reply.data.ToDictionary(row => row.Key, row => row.Value.ToDictionary(it => it.Key, it => it.Value.value)));
        }

        /// <summary>
        /// Market changes are ignored; both lists come only from the two requests.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Hides both tip panels and shows both grids before requesting, so the reply handlers
        /// alone decide whether a tip panel returns.
        /// </summary>
        public override void StartDataFeed()
        {
            //推送
            NoResultPanel1.Visibility = Visibility.Collapsed;
            if (SecondaryWidget.Visibility != Visibility.Visible)
            {
                SecondaryWidget.Visibility = Visibility.Visible;
            }
            NoResultPanel2.Visibility = Visibility.Collapsed;
            if (UnlistedWidget.Visibility != Visibility.Visible)
            {
                UnlistedWidget.Visibility = Visibility.Visible;
            }

            DoRequest();

        }

        /// <summary>
        /// The null-conditional calls do nothing for a requestor that is null, for example before
        /// the first start or after an earlier stop.
        /// </summary>
        public override void StopDataFeed()
        {
            requestor1?.Cancel();
            requestor2?.Cancel();
            requestor1 = null;
            requestor2 = null;
        }
    }

}
