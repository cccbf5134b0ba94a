using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using security_list_base_infomation = Weldalio.Widgets.FuturePro.security_list_base_infomation;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The full-speed (全速) side of the new bid/ask board that its other part calls: its
    /// constructor (the parts its fields name, the rows built once the board's side is known) and the row
    /// renderer. Ten rows scroll over the side's levels and an end row (the base line): the ask side runs from its
    /// highest level down to the best ask with the end row on top, the bid side from the best bid down with the
    /// end row below. A row shows the level number, the price in the previous close's colour, the volume in lots
    /// or its money (the board's show type), the large-order marker (over 20,000 shares, as the full-depth
    /// window's rows mark it), the level's money, and the volume from the best level to this one in lots.
    /// </summary>
    public partial class FullSpeedBoard
    {
        private const int RowCount = 10;
        private bool _rowsBuilt;

        /// <summary>
        /// A full-speed level's marker that a board hands back: { the level's row, its row index, its column }. The
        /// orders at the row's price on its side (the ask side's rows are sells) show in the level-2 detail pop-up at
        /// the point pressed in the board, as a level marker of the lists shows them. False when the row has no price.
        /// </summary>
        internal static bool ShowMarkerDetail(FrameworkElement board, FullSpeedBoard ask_side, Security security, object[] context, Point pressed)
        {
            if (context == null || context.Length == 0 || context[0] is not Dictionary<Field, FieldValue> row
                || !row.TryGetValue(QuoteFields.latest, out var price))
            {
                return false;
            }
            bool is_sell = ask_side.cachedata != null && ask_side.cachedata.Contains(row);
            Level2Window.GetLevel2WindowAndShowDetail(board, security, is_sell ? EntrustType.Sell : EntrustType.Buy,
                price.ValueAsDouble(), is_sell ? BrushKeys.Green3 : BrushKeys.Red3, board.PointToScreen(pressed));
            return true;
        }

        public FullSpeedBoard()
        {
            labels = new Label[RowCount, 6];
            listBox = new ListBox();
            manager = new scroll_bar_manager { portview_size = RowCount };
            vertical_bar = new NewScrollBar();
            base_info = new security_list_base_infomation { visible_count = RowCount };
            mapidtosignpanel = new Dictionary<int, BidAskSignPanel>();
            lastdock = new DockPanel { HorizontalAlignment = HorizontalAlignment.Center };
            showalltext = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            gotoinittext = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            showallborder = new Border { Child = showalltext, Visibility = Visibility.Collapsed, Cursor = Cursors.Hand };
            gotoinitborder = new Border { Child = gotoinittext, Visibility = Visibility.Collapsed, Cursor = Cursors.Hand };
            cachedata = new List<Dictionary<Field, FieldValue>>();

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Children.Add(listBox);
            Children.Add(showallborder);
            Children.Add(gotoinitborder);
            SetColumn(vertical_bar, 1);
            Children.Add(vertical_bar);

            listBox.PreviewMouseWheel += ListBox_PreviewMouseWheel;
            listBox.PreviewKeyDown += ListBox_PreviewKeyDown;
            MouseEnter += FullSpeedBoard_MouseEnter;
            MouseLeave += FullSpeedBoard_MouseLeave;
            Loaded += FullSpeedBoard_Loaded;
            Loaded += (sender, e) => BuildRows();
        }

        /// <summary>
        /// The rows, the scroll bar and the end row's texts, built once the board's side (IndexSorting) is set:
        /// the board sets it after creating the two boards.
        /// </summary>
        private void BuildRows()
        {
            if (_rowsBuilt)
            {
                return;
            }
            _rowsBuilt = true;
            InitListbox();
            init_bar();
            init_dockandtext();
            UpdateAllUI();
        }

        private void UpdateUI(List<Dictionary<Field, FieldValue>> rows)
        {
            if (!_rowsBuilt || rows == null)
            {
                return;
            }
            bool is_sell = IndexSorting == Index_sorting.discending;
            int count = rows.Count;
            base_info.total_count = count + 1;
            double unit = Security == null || Security.Market.Info.ShareCountPerUnit <= 0 ? 1 : Security.Market.Info.ShareCountPerUnit;
            for (int i = 0; i < RowCount; i++)
            {
                var item = listBox.Items[i] as ListBoxItem;
                int position = base_info.visible_begin + i;
                // The ask side's position 0 is its end row and position p its level count - p; the bid side's
                // position p is its level p and position count its end row.
                int index = is_sell ? count - position : position;
                bool is_end = is_sell ? position == 0 : position == count;
                if (item == LastItem)
                {
                    item.Content = is_end ? lastdock : LastGrid;
                }
                if (is_end || index < 0 || index >= count)
                {
                    for (int column = 0; column < 6; column++)
                    {
                        if (column != 3)
                        {
                            labels[i, column].Content = null;
                        }
                    }
                    labels[i, 3].Visibility = Visibility.Hidden;
                    continue;
                }
                var row = rows[index];
                double price = row.TryGetValue(QuoteFields.latest, out var p) ? p.ValueAsDouble() : double.NaN;
                double volume = row.TryGetValue(QuoteFields.transaction_volume, out var v) ? v.ValueAsDouble() : double.NaN;
                bool price_held = !double.IsNaN(price) && price != double.MaxValue && price != double.MinValue;

                labels[i, 0].Content = (index + 1).ToString();
                labels[i, 1].Content = price_held ? price.ToString("F" + codedecimal) : "--";
                labels[i, 1].SetForegroundKey(price_held ? (PreClose > 0 && price > PreClose ? BrushKeys.DataRise : PreClose > 0 && price < PreClose ? BrushKeys.DataFall : BrushKeys.DataUnchanged) : BrushKeys.C2);
                double money = price_held ? price * volume : double.NaN;
                labels[i, 2].Content = bid_count_show_type == bid_count_show_type.money
                    ? (double.IsNaN(money) ? "--" : FieldTextConverter.Convert(FieldDataType.Amount, money))
                    : System.Math.Round(volume / unit, System.MidpointRounding.AwayFromZero).ToString();

                if (labels[i, 3].Content is WeldalioRoundButton ellipse)
                {
                    ellipse.BindingContext = row;
                    ellipse.BindingContextRowIndex = i;
                    ellipse.BindingContextColumnIndex = 3;
                }
                labels[i, 3].Visibility = is_ellipse_show && price_held && volume > 20000 ? Visibility.Visible : Visibility.Hidden;

                labels[i, 4].Content = double.IsNaN(money) ? "--" : FieldTextConverter.Convert(FieldDataType.Amount, money);
                double total = 0;
                for (int k = 0; k <= index; k++)
                {
                    total += rows[k].TryGetValue(QuoteFields.transaction_volume, out var each) ? each.ValueAsDouble() : 0;
                }
                labels[i, 5].Content = System.Math.Round(total / unit, System.MidpointRounding.AwayFromZero).ToString();
            }
            SetBidAskSignPanel();
        }
    }
}
