using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System;
using Weldalio.Core;
using System.Linq;
using System.Collections;
using Weldalio.UI;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Sdk.Controls;
using System.Data;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    // The header and stock-pool members that this grid's pieces call: the bodies of its B2B
    // copy (034 IntradeGridWidget.Settables), which keeps the same grid members.
    public partial class SecurityGridWidget
    {
        /// <summary>
        /// The limit-up pools (limit-up list, consecutive boards, limit-down, sprint, opened boards): the blocks
        /// of their boards (the grid's limit-up board types name these five).
        /// </summary>
        public bool IsLimitUpPool
        {
            get
            {
                return _block.Equals(Blocks.limitup_limit_up) || _block.Equals(Blocks.limitup_even_board)
                    || _block.Equals(Blocks.limitup_limit_down) || _block.Equals(Blocks.limitup_sprint)
                    || _block.Equals(Blocks.limitup_bomb_board);
            }
        }

        public bool IsStockPool
        {
            get
            {
                return _block.Equals(Blocks.AchievementStock_pool) ||
                    _block.Equals(Blocks.MultitrayStock_pool) ||
                    _block.Equals(Blocks.stock_pool) ||
                    _block.Equals(Blocks.ai_similiarty_type) || 
                    _block.Equals(Blocks.ai_similarty_belong_block_type) ||
                    _block.Equals(Blocks.SecondaryStockPool) ||
                    _block.Equals(Blocks.UnlistedStockPool)
                    || _block.Equals(Blocks.MarketView_ZTGG)
                    || _block.Equals(Blocks.MarketView_ZBGG)
                    || _block.Equals(Blocks.full_screen_type_history_highest)
                     || _block.Equals(Blocks.full_screen_type_lgt)
                     || _block.Equals(Blocks.full_screen_type_zc);
            }

        }

        /// <summary>
        /// The arrow goes on the new sort column and the plain name goes back on the old one. A
        /// header that is not a DataGridColumnHeader, or whose Tag or Content is of another type,
        /// throws. The catch then leaves any remaining headers unchanged.
        /// </summary>
        public void update_header(QuoteField new_sort_field, SortOrder new_sort_order_type)
        {
            try
            {
                Field old_sort_field = sort_field;

                sort_field = new_sort_field;
                sort_order_type = new_sort_order_type;
                foreach (KeyValuePair<int, DataGridColumn> dataGridColumnKeyValuePair in _column_index)
                {
                    DataGridColumnHeader header = dataGridColumnKeyValuePair.Value.Header as DataGridColumnHeader;

                    Field field = header.Tag as Field;

                    // In check-name blocks the zero column keeps its own header content and is
                    // never relabelled.
                    if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero))
                    {
                        continue;
                    }
                    if (field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteFields.zero))
                    {
                        (header.Content as TextBlock).Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = header;
                    }

                    // Comparing the old and new sort fields stops a re-sort on the same field from
                    // stripping the arrow that was just added.
                    if (field.Equals(old_sort_field) && old_sort_field != new_sort_field)
                    {
                        (header.Content as TextBlock).Text =
                            old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                    }


                }
            }
            catch (Exception)
            {
                return;
            }

        }
        /// <summary>
        /// This does the same as update_header but restores the old header before marking the new
        /// one.
        /// </summary>
        public void update_header2(Field new_sort_field, SortOrder new_sort_order_type)
        {
            try
            {
                Field old_sort_field = sort_field;

                sort_field = new_sort_field;
                sort_order_type = new_sort_order_type;
                foreach (KeyValuePair<int, DataGridColumn> dataGridColumnKeyValuePair in _column_index)
                {
                    DataGridColumnHeader header = dataGridColumnKeyValuePair.Value.Header as DataGridColumnHeader;

                    Field field = header.Tag as Field;

                    if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero))
                    {
                        continue;
                    }

                    if (field.Equals(old_sort_field) && old_sort_field != new_sort_field)
                    {
                        (header.Content as TextBlock).Text =
                            old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                    }
                    if (field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteFields.zero))
                    {
                        (header.Content as TextBlock).Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = header;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }

        }
        /// <summary>
        /// Here the caller supplies the old field, and the stored sort_field is not changed. A new
        /// field of zero clears the sort header. If the old field was zero, its header is
        /// relabelled "恢复".
        /// </summary>
        public void update_headerByLinkTable(Field new_sort_field, SortOrder new_sort_order_type, Field OldField)
        {
            Field old_sort_field = OldField;
            sort_order_type = new_sort_order_type;
            if (new_sort_field == QuoteFields.zero)
            {
                sort_column_header = null;
            }
            foreach (KeyValuePair<int, DataGridColumn> dataGridColumnKeyValuePair in _column_index)
            {
                DataGridColumnHeader header = dataGridColumnKeyValuePair.Value.Header as DataGridColumnHeader;

                Field field = header.Tag as Field;

                if (field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteFields.zero))
                {
                    (header.Content as TextBlock).Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                    sort_column_header = header;
                }
                if (field.Equals(old_sort_field) && old_sort_field != new_sort_field)
                {
                    if (old_sort_field == QuoteFields.zero)
                    {
                        (header.Content as TextBlock).Text = "恢复";
                    }
                    else
                    {
                        (header.Content as TextBlock).Text =
                            old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                    }
                }
            }
        }


        /// <summary>
        /// A block's header: a check-name block (favourites, self blocks, recents) shows the favourites' scheme
        /// of its type, in the user's order; any other block keeps the grid's board and loads its columns again.
        /// </summary>
        public void set_list_head(Block id)
        {
            if (IsHasCheckNameBlock)
            {
                sort_field = QuoteFields.zero;
                SetFavoriteBoardType(_favoriteStockType);
                return;
            }
            ReloadCloumns();
        }

        /// <summary>The current board's saved columns (else its system default) loaded again.</summary>
        private void ReloadCloumns()
        {
            SetBoardType(CurrentGridBoardType);
        }
    }
}
