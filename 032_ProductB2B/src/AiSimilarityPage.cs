/*
 * Shows the securities that a remote lookup reports as similar to the current security, with their
 * similarity ratios, in two grids side by side, and shows a label in place of a grid when it has
 * nothing to show. Setting the security through the property or through Set_Security, or the page
 * becoming visible, starts DoRequest. DoRequest fetches a JSON file of code-to-ratio pairs.
 * DoReqplyReqsecurityHandle parses that file and resolves the codes to securities.
 * DoReqplySubReqsecurityHandle then has CalcData turn the pairs into grid cell values and switches
 * between the grids and the labels. Each asynchronous step captures the security it was started
 * for and drops its result if _security has changed in the meantime.
 */
using CefSharp.WinForms;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    public class AiSimilarityPage : UserControl, ISecuritySettable, IGroupable, IModuleGroup
    {
        /// <summary>
        /// stock_list sits in the left column and block_list in the right. stock_list lists
        /// WidgetGroups.Number01 among its CastGroups, and block_list's own CastGroup is Number01.
        /// </summary>
        public Widget stock_list;
        public Widget block_list;
        public Label NoResultLabel1 = new Label() { Content = "无相似个股", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
        public Label NoResultLabel2 = new Label() { Content = "无共同板块", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Stays BadSecurity until a caller assigns a security.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// The setter does nothing for an unchanged value. It fetches only while the page is
        /// visible; a hidden page fetches later through the IsVisibleChanged handler added in the
        /// constructor.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                    return;
                _security = value;
                if (Visibility != Visibility.Visible)
                    return;
                DoRequest();
            }
        }

        /// <summary>
        /// Unlike the property setter, this always assigns and fetches, even for an unchanged
        /// value. It also pushes the value to every child Widget whose CastGroup is InLayout, which
        /// is stock_list and not block_list. It relies on the constructor having set Content to a
        /// Grid.
        /// </summary>
        public void Set_Security(Security value)
        {
            _security = value;
            foreach (object obj in (Content as Grid).Children)
                if (obj is Widget && (obj as Widget).CastGroup == WidgetGroups.InLayout)
                    (obj as ISecuritySettable).security = value;
            if (Visibility != Visibility.Visible)
                return;
            DoRequest();
        }

        /// <summary>
        /// Both grids start from this setup: a SecurityGrid with the smaller font and the realtime
        /// quote function. The constructor then replaces the function with statistics_func on each
        /// grid.
        /// </summary>
        private static Widget create_security_grid_by_collection_id()
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (widget as IGridConf).SetGrid(FontKeys.Smaller);
            (widget as IFunctionSettable).weldalio_func = weldalio_function.realtime_quote_func;
            return widget;
        }

        private WidgetGroup _CastGroup = WidgetGroups.InLayout;
        public WidgetGroup CastGroup
        {
            get { return _CastGroup; }
            set { _CastGroup = value; }
        }

        /// <summary>
        /// Holds the code and ratio pairs of the last reply that was accepted. CalcData reads it.
        /// DoReqplyReqsecurityHandle replaces the whole list, and does so only after its
        /// stale-security check.
        /// </summary>
        private List<AiSimilaityData> list_data = new System.Collections.Generic.List<AiSimilaityData>();

        public AiSimilarityPage()
        {
            NoResultLabel1.Visibility = Visibility.Collapsed;
            NoResultLabel2.Visibility = Visibility.Collapsed;
            NoResultLabel1.SetBackgroundKey("PalleteBrush.Background.B1");
            NoResultLabel2.SetBackgroundKey("PalleteBrush.Background.B1");
            NoResultLabel1.BorderThickness = new Thickness(0, 0, 1, 0);
            NoResultLabel1.SetBorderBrushKey("PalleteBrush.Border.Widget");
            Grid grid1 = new Grid();
            // Star widths of 60 and 40 give the stock column 60% of the width and the block column
            // 40%.
            grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Star) });
            stock_list = create_security_grid_by_collection_id();
            stock_list.BorderThickness = new Thickness(0, 0, 1, 0);
            stock_list.SetBorderBrushKey(BrushKeys.ContainerBorder);
      

            // The grid is resized on load only when it is visible, and again on every size change.
            // The stock grid passes true and 0 to Resize, while the block grid passes false and
            // -1.
            stock_list.Loaded += (sender, e) =>
            {
                if (stock_list.IsVisible)
                    (stock_list as Weldalio.Sdk.ModuleModel.IGridConf).Resize(stock_list.ActualWidth, true, 0);
            };
            stock_list.SizeChanged += (sender, e) => (stock_list as Weldalio.Sdk.ModuleModel.IGridConf).Resize(e.NewSize.Width, true, 0);
            List<WidgetGroup> widgetGroupList = new List<WidgetGroup>();
            stock_list.CastGroup = WidgetGroups.InLayout;
            (stock_list as IMarketSupportable).support_markets = new List<Market>()
            {
            Markets.ShanghaiStockA,
            Markets.ShanghaiStockB,
            Markets.ShanghaiRisk,
            Markets.ShenzhenStockA,
            Markets.ShenzhenStockB,
            };
            widgetGroupList.Add(WidgetGroups.Number01);
            stock_list.CastGroups = widgetGroupList;
            (stock_list as IBlockSettable).block = Blocks.ai_similiarty_type;
            (stock_list as IFunctionSettable).weldalio_func = weldalio_function.statistics_func;
            block_list = create_security_grid_by_collection_id();
            (block_list as IBlockSettable).block = Blocks.ai_similarty_belong_block_type;
            (block_list as IFunctionSettable).weldalio_func = weldalio_function.statistics_func;
            // Each no-result label shares a column with a grid. Visibility is switched so that
            // only one of each pair shows at a time.
            Grid.SetColumn(stock_list, 0);
            Grid.SetColumn(block_list, 1);
            Grid.SetColumn(NoResultLabel1, 0);
            Grid.SetColumn(NoResultLabel2, 1);
            block_list.CastGroup = WidgetGroups.Number01;
            grid1.Children.Add(stock_list);
            grid1.Children.Add(block_list);
            grid1.Children.Add(NoResultLabel1);
            grid1.Children.Add(NoResultLabel2);
            block_list.Loaded += (sender, e) =>
            {
                if (block_list.IsVisible)
                    (block_list as Weldalio.Sdk.ModuleModel.IGridConf).Resize(block_list.ActualWidth, false, -1);
            };
            block_list.SizeChanged += (sender, e) => (block_list as Weldalio.Sdk.ModuleModel.IGridConf).Resize(e.NewSize.Width, false, -1);
            // Both grids stay hidden until the first reply decides between grid and label.
            stock_list.Visibility = Visibility.Collapsed;
            block_list.Visibility = Visibility.Collapsed;
            Content = grid1;
            // Fetching on becoming visible picks up any security that was set while the page was
            // hidden, because the setter skipped the request then.
            IsVisibleChanged += (sende, re) =>
            {
                if (IsVisible)
                    DoRequest();
            };
            (stock_list as ISetStockPoolDataSettable).AiSimilartyCollapsedEvent += CollapsLabel;
       

        }
        /// <summary>
        /// Handles AiSimilartyCollapsedEvent from the stock grid and affects only the right column.
        /// Type 0 shows the block grid and hides its label, type 1 does the reverse, and any other
        /// value changes nothing.
        /// </summary>
        private void CollapsLabel(int type)
        {
            if(type == 0)
            {
                this.block_list.Visibility = Visibility.Visible;
                this.NoResultLabel2.Visibility = Visibility.Collapsed;
            }
            else if(type == 1)
            {
                this.block_list.Visibility = Visibility.Collapsed;
                this.NoResultLabel2.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Pushes the cell values from CalcData and the raw security list into the stock grid. An
        /// empty list hides both grids and shows both labels; otherwise it does the opposite.
        /// CollapsLabel can later override the right column again.
        /// </summary>
        public void DoReqplySubReqsecurityHandle(SearchLikeSecurityReplyData reply_data)
        {
            var real_reply = this.CalcData(reply_data.securities, list_data);
            (stock_list as ISetStockPoolDataSettable).StockPoolData = real_reply;
            (stock_list as ILocalSecuritiesSettable).local_securities = reply_data.securities;
            if ( reply_data.securities.Count == 0)
            {
                this.stock_list.Visibility = Visibility.Collapsed;
                this.block_list.Visibility = Visibility.Collapsed;
                this.NoResultLabel1.Visibility = Visibility.Visible;
                this.NoResultLabel2.Visibility = Visibility.Visible;
            }
            else
            {
                this.stock_list.Visibility = Visibility.Visible;
                this.block_list.Visibility = Visibility.Visible;
                this.NoResultLabel1.Visibility = Visibility.Collapsed;
                this.NoResultLabel2.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// The whole body is wrapped in a catch-all. A failure while parsing, requesting or
        /// converting a ratio in CalcData therefore leaves the previous display in place.
        /// </summary>
        public async void DoReqplyReqsecurityHandle(InfoServerFileReplyData reply_data)
        {
            try
            {
                var data = reply_data.data;
                var requested_security = _security;
                // Built fresh, so CalcData later sees only this reply's entries.
                var new_list_data = new List<AiSimilaityData>();
                // Expects a top-level JSON object whose property names are codes and whose values
                // are ratios. For example, {"600000":"0.85"} yields code "600000" and ratio
                // "0.85", and the order of the entries is kept.
                JObject jsonObject = JObject.Parse(reply_data.data);
                var key_list = new List<string>();
                foreach (JToken item in jsonObject.Children())
                {
                    var ajtp = (JToken)item;
                    var code = ajtp.Path;
                    var ratio = item.Last.ToString();
                    key_list.Add(code);
                    new_list_data.Add(new AiSimilaityData(code, ratio));
                }
                // A single code can resolve to securities in several markets; CalcData narrows
                // these down.
                var rsp_v2 = await NewProtocol.DataCenter.RequestFuzzySecurityV2(key_list);
                var reply = await Task.Run(() => new SearchLikeSecurityReplyData(rsp_v2));
                // If the security changed while this method was awaiting, the reply belongs to the
                // old security. Applying it would overwrite the results for the newer security.
                if (requested_security != _security)
                    return;
                // Assigned only here, so CalcData always pairs this reply's securities with this
                // reply's ratios.
                list_data = new_list_data;
                DoReqplySubReqsecurityHandle(reply);
            }
            catch { }
        }

        /// <summary>
        /// Builds the query path with the security code appended, encodes it as GBK bytes, and
        /// sends it as Base64. It checks for staleness once here, and DoReqplyReqsecurityHandle
        /// checks again after the second request.
        /// </summary>
        private async void DoRequest()
        {
            var requested_security = security;
            var code = requested_security.Code.ToString();
            var lua_path = Convert.ToBase64String(Encoding.GetEncoding("gbk").GetBytes("/zx/relevantcode.lua?op=get&code=" + code));
            var rsp_v2 = await NewProtocol.DataCenter.RequestInfoServerFileBase64V2(lua_path);
            var reply = await Task.Run(() => new InfoServerFileReplyData(rsp_v2));
            if (requested_security != _security)
                return;
            DoReqplyReqsecurityHandle(reply);
        }

        /// <summary>
        /// For each code and ratio pair, finds the securities with that code and builds two cells
        /// for each one kept: the formatted ratio, and the overlap-selection flag. When the same
        /// security appears twice, the later entry overwrites the earlier one in the map.
        /// </summary>
        private RealtimeReplyData CalcData(List<Security> securities, List<AiSimilaityData> list_data)
        {
            Dictionary<Security, Dictionary<Field, object>> cell_data_map = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var data in list_data)
            {
                var list = securities.FindAll(i => i.Code.ToString() == data.code);
                foreach (var security in list)
                {
                    var market = security.Market;
                    // A code that matches only one security is kept whatever its market. A code
                    // that matches several keeps only the Shanghai and Shenzhen A-share matches.
                    if (list.Count > 1)
                        if (!market.IsOneOfShanghaiShenzhenStockA)
                        {
                            continue;
                        }

                    Dictionary<Field, object> values = new Dictionary<Field, object>();
                    var field_test0 = new QuoteField(900010, "", Weldalio.Core.FieldDataType.FormattedString);
                    var field_test1 = new QuoteField(900011, "", Weldalio.Core.FieldDataType.FormattedString);
                    var ratio = (Convert.ToDouble(data.ratio) * 100);

                    values[field_test0] = new FieldValue((ratio.ToString("F1") + "%"));
                    // The shared overlap control is created on first use with this page's
                    // security, and every later call reuses it.
                    if (DrawLineTools_instance.instance.m_overlap_control == null)
                        DrawLineTools_instance.instance.m_overlap_control = new Weldalio.Sdk.Controls.OverlappedControl(true, this.security);
                    var security_is_selected = DrawLineTools_instance.instance.m_overlap_control.is_add_security(this.security, security);
                    values[field_test1] = security_is_selected;
                    cell_data_map[security] = values;
                }
            }
            return new RealtimeReplyData(cell_data_map);
        }

    }

    /// <summary>
    /// Keeps the ratio as text; it is parsed only in CalcData.
    /// </summary>
    public class AiSimilaityData
    {
        public string code = string.Empty;
        public string ratio = string.Empty;
        public AiSimilaityData(string c, string r)
        {
            code = c;
            ratio = r;
        }
    }
}
