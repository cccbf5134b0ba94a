using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Logger = Weldalio.Core.Protocols.Logger;
using SortArgs = Weldalio.Core.SortArgs;
using IDDtos = Weldalio.Table.BaseModel.IDDtos;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The members of the grid's settable interfaces that its pieces read (support_markets,
    /// SecondCastGroup, MainAndFollow, GetVisibleBegin, GetSortArgs, Index, local_securities...)
    /// and no piece declares; written as 034's IntradeGridWidget, the B2B copy of this grid, has them.
    /// </summary>
    public partial class SecurityGridWidget
    {
        private Tuple<bool, bool> _MainAndFollow;
        private int _index;

        /// <summary>
        /// The header's columns as the grid shows them, which its cache maps to the fields.
        /// </summary>
        public IDDtos[] CurrentHeadList
        {
            get { return head_list; }
        }

        /// <summary>
        /// Whether the user may rearrange the header (the columns' drag-reordering).
        /// </summary>
        public bool IsHeadEditable
        {
            set { data_grid.CanUserReorderColumns = value; }
        }

        public List<Market> support_markets { get; set; }

        public WidgetGroup SecondCastGroup { get; set; }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public Tuple<bool, bool> MainAndFollow
        {
            get { return _MainAndFollow; }
            set { _MainAndFollow = value; }
        }

        /// <summary>
        /// The row just past the visible window (begin 20 with 15 rows shown gives 35), which a
        /// following grid scrolls to; the value set is kept but not read back.
        /// </summary>
        public int GetVisibleBegin
        {
            get { return visible_begin + (short)manager.portview_size; }
            set { _GetVisibleBegin = value; }
        }

        /// <summary>
        /// The row after the window, the total count and the current sort, as one request argument.
        /// </summary>
        public SortArgs GetSortArgs
        {
            get { return new SortArgs(visible_begin + (short)manager.portview_size, total_count, sort_order_type, sort_field); }
            set { _GetSortArgs = value; }
        }

        /// <summary>
        /// The window itself: its first row and its size.
        /// </summary>
        public SortArgs RealSortArgs
        {
            get { return new SortArgs(visible_begin, (short)manager.portview_size, sort_order_type, sort_field); }
        }

        /// <summary>
        /// Favourites and self blocks keep their own order; any other block sorts by rise
        /// percentage, descending.
        /// </summary>
        public void UpdateHeader(Block block)
        {
            if (!block.Equals(Blocks.my_favourite) && !block.IsSelfBlock())
            {
                update_header2(QuoteFields.rise_percentage, SortOrder.Decrease);
            }
        }

        public ICollection<Security> local_securities
        {
            get { return _local_securities; }
            set
            {
                _local_securities = value as List<Security>;
                // Null or empty input stops the feed and blanks the grid.
                if (value == null || value.Count <= 0)
                {
                    PushStop();
                    Securities = null;
                    empty_security_grid();
                    return;
                }
                data_grid.UnselectAll();
                set_scrollbar_value(0, true);
                is_first_requset = true;
                _ = request_securites();
            }
        }

        /// <summary>
        /// As local_securities, but keeps the scroll position and the selection; it may be called
        /// off the UI thread.
        /// </summary>
        public void OnlySetSecurities(ICollection<Security> reply_securities)
        {
            _local_securities = reply_securities as List<Security>;
            this.Dispatcher.Invoke(() =>
            {
                if (reply_securities == null || reply_securities.Count <= 0)
                {
                    PushStop();
                    Securities = null;
                    empty_security_grid();
                    return;
                }
                _ = request_securites();
            });
        }

        /// <summary>
        /// The favourites' scheme by the board type's name: the grid's board becomes that type.
        /// </summary>
        public void SetFavoriteBoardType(string type)
        {
            SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.MyFavourite, type));
        }

        /// <summary>
        /// The board's saved columns (else its system default) become the header and the fields.
        /// </summary>
        public void SetBoardType(GridIdentity type)
        {
            CurrentGridBoardType = type;
            var items_default = list_head_scheme_manager.instance.GetItemsDefs(type.BoardType.ToString())
                ?? list_head_scheme_manager.instance.GetItemsSystemDefs(type.BoardType.Value);
            if (items_default == null)
            {
                return;
            }
            head_list = items_default.ToArray();
            List<Field> fields = new List<Field>();
            foreach (var column in head_list)
            {
                Field field = list_head_scheme_manager.ParseField(column);
                if (field != null)
                {
                    fields.Add(field);
                }
            }
            Fields = fields;
        }

        /// <summary>
        /// The same field is the current sort field and the default.
        /// </summary>
        public void SetDefaultFields(Field field, SortOrder order)
        {
            update_header2(field, order);
            sort_field = field;
            defaultFiled = field as QuoteField;
            sort_order_type = order;
        }

        public void SetGrid(string fontSizeProperty)
        {
            data_grid.SetFontSizeKey(fontSizeProperty);
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        /// <summary>
        /// Spreads the width less the vertical bar over as many 80-wide columns as fit; with
        /// ordered set, the column at orderindex is 30 wide and the others share the rest.
        /// </summary>
        public void Resize(double newwidth, bool ordered, int orderindex)
        {
            try
            {
                var scrollviewer = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                double width = 0;
                if (scrollviewer != null)
                {
                    var scroll = scrollviewer.Template.FindName("PART_VerticalScrollBar", scrollviewer) as ScrollBar;
                    width = scroll.Width;
                }
                newwidth -= width;
                const int WIDTH = 80;
                const int orderWidth = 30;
                int count = ordered ? (int)((newwidth - orderWidth) / WIDTH) + 1 : (int)newwidth / WIDTH;
                if (count > data_grid.Columns.Count)
                {
                    count = data_grid.Columns.Count;
                }
                double eachWidth = ordered ? (newwidth - orderWidth) / (count - 1) : newwidth / count;
                for (int i = 0; i < count; i++)
                {
                    data_grid.Columns[i].Width = ordered && orderindex == i ? orderWidth : eachWidth;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SecurityGridWidget.Resize:" + ex.Message);
            }
        }

        public void SetHorizontalScrollBarVisibility(bool showHorizontalScrollBar)
        {
            data_grid.HorizontalScrollBarVisibility = showHorizontalScrollBar ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
        }

        /// <summary>
        /// Keeps the highlight map; with refreshNow the realized rows take it after layout (rows
        /// out of the map lose an old highlight).
        /// </summary>
        public void SetBackgroundColor(Dictionary<Security, string> backgroundDic, bool refreshNow)
        {
            _backgroundDic = backgroundDic;
            if (!refreshNow)
            {
                return;
            }
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                data_grid.UpdateLayout();
                var dataitems = Securities?.ToList();
                if (dataitems == null || _backgroundDic == null)
                {
                    return;
                }
                for (int i = 0; i < data_grid.Items.Count; i++)
                {
                    (data_grid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow)?.SetBackgroundKey(BrushKeys.Transparent);
                }
                for (int index = 0; index < dataitems.Count && index < data_table.Rows.Count; index++)
                {
                    if (_backgroundDic.TryGetValue(dataitems[index], out var key))
                    {
                        (data_grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow)?.SetBackgroundKey(key);
                    }
                }
            }));
        }

        /// <summary>
        /// Mirrors a peer option grid's offset, measured from the right end (calls and puts scroll
        /// opposite ways), clamped to the bar's maximum.
        /// </summary>
        public void OptionMoveHScroll(double value)
        {
            if (scrollView == null || hScrollBar == null)
            {
                return;
            }
            if (value > hScrollBar.Maximum)
            {
                value = hScrollBar.Maximum;
            }
            scrollView.ScrollToHorizontalOffset(hScrollBar.Maximum - value);
        }

        public void MoveHScrollToEnd(bool moveToLeft)
        {
            if (_column_disply_index.Count == 0)
            {
                return;
            }
            data_grid.ScrollIntoView(data_grid.SelectedItem, _column_disply_index[moveToLeft ? 0 : _column_disply_index.Count - 1]);
        }

        /// <summary>
        /// Scrolls a following grid to the row that its main grid gives; nothing when it is
        /// already there.
        /// </summary>
        public async Task SetScrollToSpecifyIndex(int value)
        {
            if (visible_begin == value)
            {
                return;
            }
            await SetScrollToSpecifyIndex(value, -1, GetSortArgs);
        }
    }
}
