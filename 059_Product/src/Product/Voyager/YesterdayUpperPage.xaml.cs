/*
 * Drives a single-stock quotation subpage. The security setter forwards each new security to Bell
 * and tints solidBrush according to the bell's image state. The bottom container carries a news
 * tab whose user selections are reported through Bratenor, and handled_keyboard_event applies a
 * security chosen through the keyboard elf. The keyboard handler reassigns the security only when
 * it differs, so the setter's Bell and brush updates run once per actual change.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Core;


namespace Product.Voyager
{
    /// <summary>
    ///  个股-昨日上扳页面
    /// </summary>
    public partial class YesterdayUpperPage : QuotationSubPage,ISubPageHandlers
    {
        #region 成员变量
        KeyboardElfResultCastArgs args;//预先保存一个中转，此刻前页面是否可显示取决于该页面的展示状态
        System.Windows.Threading.DispatcherTimer update_ui_timer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromMilliseconds(200), System.Windows.Threading.DispatcherPriority.Background, (sender, e) => { }, System.Windows.Threading.Dispatcher.CurrentDispatcher);
        Widget sub_security_grid_widget;
        WidgetContainer sub_security_grid_container;
        KeyboardElfResultCastArgs pre_args;
        Widget brief_board;

        #endregion

        /// <summary>
        /// 标的数据变更
        /// </summary>
        public override Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                // The brush keeps its identity and only its Color value is copied from the shared
                // brushes, so anything painted with solidBrush updates in place. It uses the alert
                // colour when the bell image is sound_close, and the module background colour
                // otherwise.
                this._security = value;
                Bell.security = value;
                if (Bell.BellImageType == ImageType.sound_close)
                    solidBrush.Color = QuickSolidColorBrushes.Alert.Color;
                else
                    solidBrush.Color = QuickSolidColorBrushes.ModuleBackground.Color;
            }
        }

        private WidgetContainer MakeBottomContainer()
        {
            WidgetContainer appendix_tab = new WidgetContainer(false);

            //资讯Tab
            Widget info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;
            // The tab's Name holds the news caption. Pressing the tab adjusts the container height
            // through set_tag_height.
            var info_tab = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
            appendix_tab.Items.Add(info_tab);

            info_tab.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += (sender, e) =>
            {

                TabItem current = appendix_tab.SelectedItem as TabItem;
                // Only selection changes raised by this TabControl itself, on a hovered tab with a
                // Border header, are reported. Bubbled events from inner selectors, and selections
                // made while the pointer is not over the tab, are ignored.
                if (current != null && current.Header != null && current.IsMouseOver && current.Header is Border && e.Source is TabControl)
                {
                    // The caption is the first TextBlock inside the header border, and it is sent
                    // to both Bratenor and WeldalioBratenor.
                    TextBlock selectText = (current.Header as Border).find_visual_children<TextBlock>().FirstOrDefault();
                    if (selectText != null)
                    {
                        Bratenor.Current.SendAction("", "", "资讯标签.content", Bratenor.input_mode_type.by_click, selectText.Text);
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouse, BratenorUserInput.TabHeader, BratenorBurying.TabItem, selectText.Text);
                    }
                }

            };

            info_tab.IsVisibleChanged += (sender, e) =>
            {
                // When the news tab becomes visible, info_box is shown again; when it is hidden,
                // tab_index is reset to 0.
                if ((bool)e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
            };

            return appendix_tab;
        }

        WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer tab = new WidgetContainer(true);
            tab.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return tab;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security s = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (s.IsBad) return;//此为后加代码，修复个股页面（文件型行情页自定义快捷键弹出窗口内敲键盘精灵，刚弹出一个瞬间将security属性值置空，导致此页面自动刷新上次最后页面等等）bug,屏蔽侧页面的快精刷新
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            // An equal security skips the setter, so Bell, the brush and StockWarn are not
            // notified again.
            if (!this.security.Equals(s))
            {
                this.security = s;
                StockWarn.GetInstance.security = s;
            }

            // The default tab selection is made only while the page is visible, unlike the
            // security update above.
            if (this.BottomContainer.SelectedIndex < 0 && this.IsVisible)
            {
                var visibleTab = from nextitem in BottomContainer.Items.Cast<TabItem>()
                                 where nextitem.IsVisible
                                 select nextitem;

                foreach (var item in visibleTab)
                {
                    item.IsSelected = true;
                    break;
                }

                if (this.BottomContainer.SelectedIndex < 0)
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // A container shrunk to its 26-pixel header with hidden content ends with no
            // selection.
            if (BottomContainer.IsTagContentVisible() == false && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }


            // For title, slide-bar and scroll sources, a hidden page's chart switches to "TREND"
            // before the bottom container is shown.
            if (pre_args.from_type == where_from_type.instrument_title || pre_args.from_type == where_from_type.quoto_slide_bar
                || pre_args.from_type == where_from_type.mouse_scroll || pre_args.from_type == where_from_type.quoto_slide_bar_next_drop_down_list)
            {
                if (this.IsVisible == false)
                {
                    //触发切换图形
                    ((ChartGridModule as IQuotationChartSet)).change_page("TREND");
                }
            }

            ShowBottomContainer = true;
        }

    }
}
