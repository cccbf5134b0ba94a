using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The quotation tab of the new-three-board (over-the-counter) securities, under the
    /// NewThreeBoard and NewThreeBoardT keys (QuoteSubPageFactory): the chart grid with a news tab
    /// under it, and on the right the security's header and its brief quote board; no constituent
    /// grid or analysis tab, as Voyager's page of the same name (its handlers and widgets),
    /// in the form of this part's sub-pages (a constructor taking the layout key).
    /// </summary>
    public class NewThreeBoardSubPage : QuotationSubPage, ISubPageHandlers
    {
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        private Widget brief_board;

        public NewThreeBoardSubPage(string Key)
        {
            page_name = Key;
            var rootLayouter = MakeRootLayouter();
            rootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var leftLayouter = rootLayouter.ChildCell_0;
            right_layouter = rootLayouter.ChildCell_1;
            leftLayouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            bottom_layouter = leftLayouter.ChildCell_1;
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            leftLayouter.ChildCell_0.SetContent(MakeChartContainer());

            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            BottomContainer.AddRightControl(btn_lgt);

            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var header = new DockPanel();
            header.AddChild(MakeHeader(page_name), Dock.Top);
            header.AddChild(Makeothertags(page_name), Dock.Top);
            right_layouter.ChildCell_0.SetContent(header);
            right_layouter.ChildCell_1.SetContent(create_status_board());
            right_layouter.Width = 300;
            Child = rootLayouter;
        }

        private WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };
            AddCollapseBottomBehavor(appendix_tab);
            var info_box = AddNewsBoxTab(appendix_tab);
            appendix_tab.Loaded += (sender, e) =>
            {
                if (info_box != null)
                    info_box.Visibility = Visibility.Visible;
            };
            return appendix_tab;
        }

        private WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            var board_show = new WidgetContainer();
            board_show.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口");
            return board_show;
        }

        /// <summary>
        /// Rejects a bad security before storing, so pre_args and security keep their last valid
        /// values.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var new_sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(new_sec))
                return;
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            security = new_sec;
            ChangePage(pre_args);
            Weldalio.Sdk.StockWarn.WarnController.Instance.Security = new_sec;

            // With no tab selected, the first visible tab is selected, falling back to index 0.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (var nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                    BottomContainer.SelectedIndex = 0;
            }
            // A strip 26 high with its content hidden counts as collapsed: the selection is cleared
            // so the strip does not reopen on a new search.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
                BottomContainer.SelectedIndex = -1;
        }
    }
}
