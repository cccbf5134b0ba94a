/*
 * Reacts to a security picked through the keyboard elf command. It stores the pick and its
 * arguments, passes the security to the StockWarn singleton, settles which bottom tab is selected,
 * and may switch the chart set to its TREND page. create_status_board wraps a single brief-board
 * widget in a title-bar container.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Product.Voyager
{
    public class GlobalIndexSubPage : QuotationSubPage, ISubPageHandlers
    {

        KeyboardElfResultCastArgs pre_args;

        Widget brief_board;

        WidgetContainer MakeBottomContainer()
        {
            return new WidgetContainer(is_title_bar: true);
        }

        WidgetContainer create_status_board()
        {

            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer container = new WidgetContainer(is_title_bar: true);
            container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return container;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Parameter is expected to carry KeyboardElfResultCastArgs. A security marked IsBad
            // returns before anything changes, so pre_args keeps the earlier pick.
            Security security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (security.IsBad)
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            this.security = security;


            StockWarn.GetInstance.security = security;
            
            // With no tab selected, the first visible tab is chosen. For tabs [hidden, visible,
            // visible] that is the second; with none visible, index 0 is forced.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (var item in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    item.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)//都不可见
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // This runs after the selection step, so a container 26 high with no tab content shown
            // ends with no selection.
            if (!BottomContainer.IsTagContentVisible()
                && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            // The page switches to TREND only for these four sources and only while the page is
            // hidden.
            if (pre_args.from_type == where_from_type.typed_all ||
                pre_args.from_type == where_from_type.email_js ||
                pre_args.from_type == where_from_type.shortcut ||
                pre_args.from_type == where_from_type.web)
            {
                if (!IsVisible) { (ChartGridModule as IQuotationChartSet).change_page("TREND"); }
            }
        }
    }

}
