using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Field = Weldalio.Core.Field;
using Security = Weldalio.Core.Security;
using SortArgs = Weldalio.Core.SortArgs;
using SortedCollectionReplyData = Weldalio.Core.SortedCollectionReplyData;
using RealtimeReplyData = Weldalio.Core.RealtimeReplyData;
using CheckSettingControl = Weldalio.CompositeControl.CheckSettingControl;

namespace Weldalio.Widgets
{
    // Members that this grid's pieces call (SetColumnHeaderTextAlignment is the body of the grid's B2B copy,
    // 034 IntradeGridWidget.Headers).
    public partial class SecurityGridWidget
    {
        /// <summary>
        /// Adds the securities to the favourites (the limit-up ladder's menu): with the list full, the tip says so over
        /// the owner, kept in <paramref name="tip"/>, and nothing is added.
        /// </summary>
        public static void AddStockToFavourite(FrameworkElement owner, List<Security> securities, ref Weldalio.UI.Controls.MildTip tip)
        {
            if (NewProtocol.SelfStock.CurrentSecuities.Count >= NewProtocol.SelfStock.GetMaxCount)
            {
                tip = owner.ShowDefaultTip(Weldalio.UI.Controls.DirectionType.Top, Weldalio.UI.Attach.TipIconType.Error, "Common.TipBox.NoMoreSelfStock");
                return;
            }
            Weldalio.Sdk.SelfStockExtention.SelfStockHelper.AddSecurity(securities);
        }

        /// <summary>The pieces' form of the local sort: the visible rows, the sort and whether the local list is used.</summary>
        private Task<bool> HandleLocalSort(short visible_row_count, SortArgs grid_sort_args, bool useLocalSecurities)
        {
            return HandleLocalSort(null, useLocalSecurities, grid_sort_args, visible_row_count);
        }

        /// <summary>Fits the rows to the height again; forced, even when the height did not change (a header resized).</summary>
        private void UpdateLayoutRows(bool force)
        {
            if (force)
                preActualHeight = 0;
            UpdateLayoutRows();
        }

        /// <summary>The web header editor for the grid whose header menu was opened last.</summary>
        private static void ShowSchemeWindow()
        {
            var target = _headerMenuTarge;
            var type = target?.CurrentGridBoardType;
            if (type?.BoardType == null)
                return;
            _ = TableCommandFunctionManager.InvokeFunction(CommandDefines.ShowSchemeWindow, null,
                GridIdentity.CreateTableGridIdentity(type.BoardType.Value, type.HeadGroupUniqueID), target, target.Block);
        }

        /// <summary>The notes window of the selected security (Alt+Q), as the other grids open it.</summary>
        private void ShowStickyWindow()
        {
            var security = get_selected_security();
            if (!Security.IsNullOrBad(security))
                WeldalioMarkHelper.ShowStickyWindow(security, "Common.Module.MyNotes", Application.Current.MainWindow);
        }

        private void on_preview_key_down(KeyEventArgs e)
        {
            SecurityGridWidget_PreviewKeyDown(this, e);
        }

        /// <summary>An option grid hands its horizontal scroll to its peer (the call and put lists scroll together).</summary>
        private void scrollView_ValueChanged(object sender, ScrollChangedEventArgs e)
        {
            if ((is_calloption || is_putoption) && IsMouseOver && scrollView != null && e.HorizontalChange != 0)
            {
                OptionHScrollMoved?.Invoke(scrollView.HorizontalOffset);
            }
        }

        /// <summary>A web (Telsatix) column's tip: its name, and the time of its data when it has one.</summary>
        private string MakeWebFieldTips(Field field)
        {
            var name = field.GetCommonDisplayName();
            var timestamp = (field as TelsatixField)?.Timestamp;
            return string.IsNullOrEmpty(timestamp) ? name : name + "\n" + timestamp;
        }

        /// <summary>
        /// A column header's menu: switch to another favourites' scheme (and, on a check-name block, take one
        /// over), and edit the header items in the web editor.
        /// </summary>
        private ContextMenu CreateHeaderMenu(Field header_field)
        {
            var menu = new ContextMenu();
            _switchFavoriteHeader = GetMenuItem("SecurityGrid.SwitchHeader");
            menu.Items.Add(_switchFavoriteHeader);
            if (IsHasCheckNameBlock)
            {
                _synCronousFavoriteHeader = GetMenuItem("SecurityGrid.SynCronousFavoriteHeader");
                menu.Items.Add(_synCronousFavoriteHeader);
            }
            _modifySchemeItem = GetMenuItem("SecurityGrid.EditHeader");
            _modifySchemeItem.Click += on_modify_scheme;
            menu.Items.Add(_modifySchemeItem);
            return menu;
        }

        private void SetColumnHeaderTextAlignment(ColumnAlignment alignment, Field field, DataGridColumnHeader column_header)
        {
            if (alignment == ColumnAlignment.Auto)
            {
                var item = field as IwencaiField;
                if (item != null)
                {
                    if (item.type != null && item.type.ToUpper() == "STR")
                        column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                    else
                        column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                }
                else if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) ||
                         field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry))
                    column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                else
                    column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            }
            else if (alignment == ColumnAlignment.Center)
            {
                column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            }
            else
            {
                column_header.SetValue(Control.HorizontalContentAlignmentProperty, alignment == ColumnAlignment.Left ? HorizontalAlignment.Left : HorizontalAlignment.Right);
            }
        }

        /// <summary>The rows of these securities drawn again (their column visuals follow the selection).</summary>
        private void ReplotRowVisualData(List<Security> securities, bool selected)
        {
            var shown = Securities?.ToList();
            if (shown == null || securities == null)
                return;
            foreach (var security in securities)
            {
                int index = shown.IndexOf(security);
                if (index >= 0 && index < data_table.Rows.Count)
                {
                    var row = data_table.Rows[index];
                    row.ItemArray = row.ItemArray.ToArray();
                }
            }
        }

        /// <summary>
        /// The limit-up sorts done here (first and last limit-up time, limit state and type): the securities by
        /// their value of the sort field, in the grid's order; those without a value last. Keyed in that order.
        /// </summary>
        private async Task<Dictionary<Security, object>> GetLimitUpSortSecurity(List<Security> securities, short visible_row_count)
        {
            var ordered = new Dictionary<Security, object>();
            if (securities == null || securities.Count == 0 || !(sort_field is QuoteField quote_field))
                return ordered;
            var reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(securities, new List<QuoteField> { quote_field }));
            var values = securities.Select(it =>
            {
                object value = null;
                if (reply.data != null && reply.data.TryGetValue(it, out var fields))
                    fields.TryGetValue(quote_field, out value);
                return (security: it, value);
            }).ToList();
            var with_value = values.Where(it => it.value != null && !it.value.IsBad()).ToList();
            with_value.Sort((a, b) => CompareSortValue(a.value, b.value));
            if (sort_order_type == SortOrder.Descending)
                with_value.Reverse();
            foreach (var item in with_value.Concat(values.Where(it => it.value == null || it.value.IsBad())))
                ordered[item.security] = item.value;
            return ordered;
        }

        /// <summary>The whole list in the limit-up sort.</summary>
        private async Task<List<Security>> GetFullLimitUpSortSecurity(List<Security> securities)
        {
            var ordered = await GetLimitUpSortSecurity(securities, (short)Math.Min(short.MaxValue, securities?.Count ?? 0));
            return ordered.Keys.ToList();
        }

        /// <summary>A sorted reply's securities in the limit-up sort, the first rows of it.</summary>
        private async Task<List<Security>> GetSortSecurity(short row_count, SortedCollectionReplyData reply)
        {
            var ordered = await GetLimitUpSortSecurity(reply?.securities?.ToList(), row_count);
            return ordered.Keys.Take(Math.Max(0, (int)row_count)).ToList();
        }

        /// <summary>Numbers by value, anything else by its text.</summary>
        private static int CompareSortValue(object a, object b)
        {
            if (a.TryValueAsDouble(out double x) && b.TryValueAsDouble(out double y))
                return x.CompareTo(y);
            return string.CompareOrdinal(a.ValueAsString(), b.ValueAsString());
        }

        /// <summary>
        /// The marks panel of the grid's shared right-click menu (016's number, colour and note marks), with the
        /// close text as its tip; a click in it runs the handler.
        /// </summary>
        private static CheckSettingControl CreateCheckSettingControl(string close_text, MouseButtonEventHandler clicked)
        {
            var control = new CheckSettingControl();
            if (!string.IsNullOrEmpty(close_text))
                control.ToolTip = close_text;
            control.PreviewMouseLeftButtonUp += clicked;
            return control;
        }

        /// <summary>A mark chosen in the menu's marks panel closes the shared right-click menu.</summary>
        private static void ManageMenu_CheckSetting_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (GridNormalMenu != null)
                GridNormalMenu.IsOpen = false;
        }

        /// <summary>A grid that leaves the reuse queue gives up its rows and cached data.</summary>
        public void Clear()
        {
            ClearSecuritesGrid();
        }

        /// <summary>The realtime values of these fields for every security of the grid's list.</summary>
        private async Task<IEnumerable<Weldalio.Core.Protocols.DataResponseV2>> request_all_securities_v2(List<QuoteField> fields)
        {
            var securities = _local_securities ?? Securities?.ToList() ?? new List<Security>();
            return await NewProtocol.DataCenter.RequestRealtimeV2(securities, fields);
        }

        /// <summary>
        /// The A/H comparison's sort data: each Hong Kong share of a listed pair takes its A share's premium, so
        /// both sides of a pair rank together.
        /// </summary>
        private void compose_hk_sort_field_data(List<Security> securities, Dictionary<Security, Dictionary<Field, object>> data)
        {
            foreach (var security in securities)
            {
                var hk = Weldalio.Common.china_hongkong_compare_data.instance.get_hk_security(security);
                if (Security.IsNullOrBad(hk) || hk.Equals(security) || !data.TryGetValue(security, out var fields)
                    || !fields.TryGetValue(QuoteFields.ah_premium_rate, out var premium))
                    continue;
                if (!data.TryGetValue(hk, out var hk_fields))
                    data[hk] = hk_fields = new Dictionary<Field, object>();
                hk_fields[QuoteFields.ah_premium_rate] = premium;
            }
        }
    }
}
