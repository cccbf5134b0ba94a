/*
 * Refreshes the rows of a security grid's DataTable from quote replies keyed by security, and
 * renames column headers when a field's timestamp changes. For each security, the code finds its
 * row, then matches each replied field to a column by scanning _column_index for the header whose
 * Tag equals it. It builds a CellData from the field converters and the column's head_list
 * definition and writes it into that cell. The multi-security paths run their row updates under
 * thisLock and then blank the trailing rows the reply did not fill. The A/H comparison path pairs
 * each mainland share with its Hong Kong counterpart from the same reply, then fills the mainland
 * columns, the Hong Kong columns and a premium-rate column, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using Weldalio.Resource.Cursors;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.StockWarn;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 证券表
    /// </summary>
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable,
                                      IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable,
                                      IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex,
                                      IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, 
                                      INotSupportSortFieldsSettable,ISecuritiesChangedable,IGotoMainWindow,IBoardTypeSettable2,IFrozenColumnCountSettable,IWeekEventLanguage,

                                      IResetColumnSettable,ISecurityGridConfig,ISetSecurityGridUI,
                                      ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble,INewThemeColorChangedInterface,
                                      IOverlapFunction,IStoreBlockSettable, ICellShowProvider, ITimerCallBackSettable, ICustomBusinessCast,
                                      Weldalio.Context.Interface.MCP.IMcpGetDataInterface, ISealedContainerInterface,
                                      IClawContext
    {
        private async Task update_local_field_single_security_data(Security replied_security, Dictionary<Field, object> fields_data,bool is_push)
        {
            // A security that has no row, or whose index falls outside the table, is ignored, so
            // late replies for securities that have already been removed do nothing.
            int i = find_security_index(replied_security);

            if (i < 0 || i >= data_table.Rows.Count)
            {
                return;
            }

            DataRow security_row = data_table.Rows[i];
            // Every cell write below happens between BeginEdit and the EndEdit at the end of the
            // method, so the row's edits are committed together.
            security_row.BeginEdit();

            if (is_has_index && !is_push && head_list.Length != 0)
            {
                // Column 0 holds the on-screen row number, offset by the first visible row; for
                // example, visible_begin 20 and i 3 give "24". Pushes never rewrite it.
                security_row[0] = new CellData($"{visible_begin + 1 +i}", BrushKeys.C2);
            }
            foreach (var item in fields_data)
            {
                Field filed = item.Key;
                int head_index = -1;
                // A linear scan over the columns finds the one whose header Tag equals the replied
                // field. A non-Iwencai field is then swapped for the header's own field object, so
                // the converters below see the column's field; an IwencaiField keeps the reply's
                // instance.
                foreach (var keyValue in _column_index)
                {
                    Field filed_header = (keyValue.Value.Header as DataGridColumnHeader).Tag as Field;
                    if (filed_header.Equals(filed))
                    {
                        head_index = keyValue.Key;
                         
                        if (filed is IwencaiField)
                        {
                            break;
                        }
                        else
                        {
                            filed = filed_header;
                            break;
                        }
                    }
                }
                if (head_index >= 0)
                {
                    // The first definition is the fallback when the column index is past the end
                    // of head_list.
                    IDDtos def = head_list[0];
                    if (head_index <= head_list.Length - 1)
                    {
                        def = head_list[head_index];
                    }
                    // During a push, a value whose text is empty is skipped, so a partial push
                    // leaves the existing cell untouched; a full reply writes every matched field.
                    if (!is_push || !string.IsNullOrEmpty(item.Value.ToString()))
                    {
                        if (head_index < security_row.Table.Columns.Count)//republish防止出现stock ID表头删掉，保证表头列数比data少
                        {
                            if (replied_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
                            {
                                // For these markets the method awaits a cached real-time request
                                // for ListFields before building the cell, so the rest of this row
                                // update resumes only after that request completes.
                                var tV2CachedReply = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { replied_security }, ListFields);
                                new RealtimeReplyDataWithCache(tV2CachedReply, ListFields);
                            }
                            // The text comes from the column's format definition and the colour
                            // key from its colour definition. Both converters receive the whole
                            // fields_data, so a cell can depend on other fields in the same reply.
                            CellData h = new CellData(Sdk.ModuleModel.FieldTextConverter.Convert(replied_security, filed, fields_data, def.Format), Sdk.ModuleModel.FieldColorKeyCoverter.Convert(replied_security, filed, fields_data, def.Color));

                            if(IsLimitUpPool)
                            {
                                var numberMarkInfo = Sdk.WeldalioContextHelper.MarkManager?.GetNumberMarkInfo(replied_security);
                                // In the limit-up pool each cell carries an extra cell with the
                                // security's mark number plus one, so a mark value of 0 displays
                                // as "1"; it is empty when there is no mark info.
                                CellData extra = new CellData(numberMarkInfo !=null? (numberMarkInfo.Value + 1).ToString() : string.Empty, security_color_converter.GetSecurityCheckColorKey(replied_security))
                                {
                                    security = replied_security
                                };
                                h.extra = extra;
                            }
                                
                            h.security = replied_security;

                            // High, low and open, and latest in the next branch, are underlined
                            // when their value is at the limit-up or limit-down price taken from
                            // DataPool. Text that does not parse as a number, such as "--", leaves
                            // isUnderline as it was.
                            if (filed.Equals(QuoteFields.high) || filed.Equals(QuoteFields.low) || filed.Equals(QuoteFields.open))
                            {
                                var upperlim = DataPool.GetDoubleValue(replied_security, QuoteFields.upperlim);
                                var lowerlim = DataPool.GetDoubleValue(replied_security, QuoteFields.lowerlim);

                                if (double.TryParse(h.value, out double value))
                                    h.isUnderline = Helpers.IsLimitUpOrLimitDown(replied_security, value, upperlim, lowerlim);
                            }

                            else if (filed.Equals(QuoteFields.latest))
                            {
                                var upperlim = DataPool.GetDoubleValue(replied_security, QuoteFields.upperlim);
                                var lowerlim = DataPool.GetDoubleValue(replied_security, QuoteFields.lowerlim);

                                if (double.TryParse(h.value, out double value))
                                    h.isUnderline = Helpers.IsLimitUpOrLimitDown(replied_security, value, upperlim, lowerlim);
                            }
                            // A sticky note is looked up for every field, but it is attached only
                            // to the security-name cell.
                            var stickyNote = Sdk.WeldalioContextHelper.StickyNoteManager?.GetStickyNote(replied_security);

                            if (filed.Equals(QuoteFields.security_name) && stickyNote != null)
                            {
                                h.Lbl_StickyNote = stickyNote;
                            }

                            h.background_key = Sdk.ModuleModel.FieldTextConverter.IsChangeBackGroud(replied_security, filed, fields_data, def.Color);
                            security_row[head_index] = h;
                            // In the AI-similarity block, the overlap field drives the radio
                            // button on the same row index: text "True" checks it and anything
                            // else unchecks it. is_mouse_click_checked is cleared before each
                            // programmatic change, and IsChecked is only set when its state
                            // differs, so repeated replies change nothing.
                            if(_block==Blocks.ai_similiarty_type)
                            {
                                if (filed.FieldID == QuoteFields.AISimiliartyIsOverlap.FieldID&&RadioList.Count>i)
                                {
                                    if (h.value == "True")
                                    {
                                        if (RadioList[i].IsChecked == false)
                                        {
                                            is_mouse_click_checked = false;
                                            RadioList[i].IsChecked = true;
                                        }
                                    }
                                    else
                                    {
                                         if (RadioList[i].IsChecked == true)
                                        {
                                            is_mouse_click_checked = false;
                                            RadioList[i].IsChecked = false;
                                        }
                                    }
                                }
                                                                                       
                            }
                        }
                    }
                }
            }
            security_row.EndEdit();
        }

        /// <summary>
        /// Returns true after renaming the first header whose key equals the updated field. That
        /// header's field gets the new timestamp and display name, its TextBlock shows the new
        /// name, and its enclosing column header's tooltip is replaced only when a tooltip is
        /// already set. It returns false when no header matches.
        /// </summary>
        private bool UpdateFuyaoheader(TelsatixField updateField)
        {
            bool result = false;
            foreach(var header in Iwencai_update_headers)
            {
                var globalField = header.Key as TelsatixField;
                if(globalField != null&&updateField.Equals(globalField))
                {
                    globalField.Timestamp = updateField.Timestamp;
                    globalField.DisplayName = updateField.DisplayName;
                    header.Value.Text = updateField.DisplayName;
                    var columnHeader=Sdk.Helpers.get_nearest_parent_with_type<DataGridColumnHeader>(header.Value);
                    if(columnHeader!=null&&columnHeader.ToolTip!=null)//更新煎肉tooltip
                    {
                        columnHeader.ToolTip = updateField.DisplayName;
                    }
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true once a matching Iwencai header has its display name, timestamp, TextBlock
        /// text and existing tooltip changed to carry the new timestamp. Headers whose key is not
        /// an IwencaiField are skipped. Any exception while matching is swallowed and the loop
        /// moves on, so the result stays false unless a later header succeeds.
        /// </summary>
        private bool update_Iwencai_header(IwencaiField update_field)
        {
            bool result = false;
            foreach (var header in Iwencai_update_headers)
            {
                if (update_field.Equals(header.Key))
                {
                    var old_field = header.Key as IwencaiField;
                    if (old_field == null)
                        continue;
                    try
                    {
                        string DisplayName = old_field.GetFieldDisplayName();
                        string outString = old_field.show_name;
                        // The bracket suffix is cut from show_name, and its regex metacharacters
                        // are escaped so the name can be used as a regex prefix. The text inside the
                        // first [...] that follows in the display name is then swapped for the new
                        // timestamp.
                        int index = outString.IndexOf("[");
                        // A "[" at position 0 is not cut, so a show_name that starts with a
                        // bracket is used whole as the prefix.
                        if (index > 0)
                            outString = outString.Substring(0, index);

                        outString = System.Text.RegularExpressions.Regex.Escape(outString);
                        // For example, show_name "Volume[x]" gives the prefix "Volume". A display
                        // name "Volume[old]" captures "old", and the new timestamp "new" yields
                        // "Volume[new]". The capture is greedy and runs to the last "]".
                        string pattern = outString + "\\[(.+)\\]";
                        var match= System.Text.RegularExpressions.Regex.Match(DisplayName, pattern);
                        if(match.Success)
                        {
                            // Replace swaps every occurrence of the captured text in the display
                            // name, not only the one inside the brackets.
                            DisplayName = DisplayName.Replace(match.Groups[1].Value, update_field.timestamp);
                            old_field.DisplayName = DisplayName;
                            old_field.timestamp = update_field.timestamp;
                            header.Value.Text = DisplayName;
                            var columnHeader = Sdk.Helpers.get_nearest_parent_with_type<DataGridColumnHeader>(header.Value);
                            if(columnHeader != null && columnHeader.ToolTip != null)
                            {
                                columnHeader.ToolTip = DisplayName;
                            }
                            result = true;
                            break;
                        } 
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replies are applied in dictionary order under thisLock, followed by the block-ID
        /// handling for the selected row. Rows from reply_data.Count onward are then treated as
        /// unfilled. For example, with 10 grid items and 7 replies, rows 7 to 9 are cleared.
        /// </summary>
        private void update_multiple_security_data(Dictionary<Security, Dictionary<Field, object>> reply_data)
        {
            lock (thisLock)
            {
                foreach (var item in reply_data)
                {
                    update_single_security_data(item.Key, item.Value);
                }
                GetSecurityNameSetBlockId(reply_data); //---服务端支持限制证券
            }

            // This clearing loop runs after the lock is released. It uses the grid item count for
            // its bound but indexes data_table.Rows, so the two counts are expected to match.
            for (int i = reply_data.Count; i < data_grid.Items.Count; ++i)
            {
                var header_cell = GetCell(data_grid, i, Bell_ColumIndex);
                if (header_cell != null)
                {
                    //—— 获取动态铃铛对象
                    // 1.查找证券行对应的动态铃铛
                    var list = VirtualTreeHelpers.FindVisualChildren<AnimatableBell>(header_cell).ToList();
                    // A bell found in the row's bell column is given BadSecurity so it stops
                    // tracking the security that used to be there.
                    if (list.Count > 0)
                        list.First().Security = Security.BadSecurity;
                }
                var row = data_table.Rows[i];
                for (int j = 0; j < data_table.Columns.Count; j++)
                {
                    var cell = row[j] as CellData;
                    // Only cells with non-empty text are replaced, with a blank, unchanged-colour
                    // cell on a transparent background; cells that are already blank are left
                    // alone.
                    if (cell!=null && string.IsNullOrEmpty(cell.ToString()) == false)
                    {
                        CellData cell_data = new CellData(string.Empty, BrushKeys.DataUnchanged);
                        cell_data.background_key = new List<string>() { BrushKeys.Transparent };
                        row[j] = cell_data;
                    }
                }
            }
        }

        /// <summary>
        /// 合约证券特殊处理
        /// </summary>
        /// <param name="reply_data"></param>
        private void GetSecurityNameSetBlockId(Dictionary<Security, Dictionary<Field, object>> reply_data)
        {
            // Runs only for the dp_fx_bk block or when futures-stock linking is on, and with a row
            // selected; otherwise nothing is sent to SetBlockIDToGrid.
            if (_block == Blocks.dp_fx_bk || is_futures_stock_link)
            {
                // The code is taken from the selected row's reply. It assumes _securities is a
                // List<Security> whose order matches the rows. A security the reply does not hold
                // leaves the code empty.
                int index = data_grid.SelectedIndex;
                if (index < 0)
                    return;

                string code = string.Empty;
                var list = _securities as List<Security>;
                if (_block == Blocks.dp_fx_bk)
                {
                    //--F10
                    Dictionary<Field, object> reply;
                    // In the dp_fx_bk block the code is the selected security's name value from
                    // this reply.
                    if (reply_data.TryGetValue(list[index], out reply) && reply.ContainsKey(QuoteFields.security_name))
                        code = reply[QuoteFields.security_name].ValueAsString();
                }
                else
                {
                    //面板图请求匹配数据
                    if (is_futures_stock_link)
                    {
                        Dictionary<Field, object> fields;
                        // With futures-stock linking the code is the selected security's AGGLZT
                        // value from this reply.
                        if (reply_data.TryGetValue(list[index], out fields) && fields.ContainsKey(QuoteFields.AGGLZT))
                            code = fields[QuoteFields.AGGLZT].ValueAsString();
                    }
                }
                // Called whenever a row is selected in these modes, even when the code is empty.
                SetBlockIDToGrid(code);
            }
        }

        public Field[] fields_array
        {
            // The backing array itself is returned, so changes a caller makes to its elements are
            // seen by the grid.
            get { return _fields_array; }
        }

        /// <summary>
        /// The A/H comparison refresh needs the reply to contain the entry for the fixed security
        /// below with an exchange_rate value. Without it row_count stays 0 and every row is
        /// blanked. Any exception in the block is swallowed while the lock is still held.
        /// </summary>
        private void update_multiple_security_data_related(Dictionary<Security, Dictionary<Field, object>> reply_data)
        {
            lock (thisLock)
            {
                try
                {
                    object exchanged_rate_value = null;
                    Dictionary<Field, object> fields;
                    int row_count = 0;
                    // The exchange rate is read only from this one entry, and the same rate value
                    // is passed to every row pair.
                    if (reply_data.TryGetValue(new Security("USHI", "1A0001"), out fields)
                        && fields.TryGetValue(QuoteFields.exchange_rate, out exchanged_rate_value))
                    {
                        foreach (var item in reply_data)
                        {
                            Security replied_security = item.Key;
                            // Every A-share, B-share, risk-board or CDR security in the reply
                            // increments row_count, even when its Hong Kong pair is missing, so
                            // the clearing loop below starts after all of them.
                            if (replied_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                                    Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR))
                            {
                                // The Hong Kong counterpart must also be in the same reply
                                // dictionary; if it is not, the mainland row is not updated in
                                // this pass.
                                Security hk_security = china_hongkong_compare_data.instance.get_hk_security(replied_security);
                                Dictionary<Field, object> hk_fields;
                                if (reply_data.TryGetValue(hk_security, out hk_fields))
                                {
                                    update_single_security_data_related(replied_security, item.Value, hk_security, hk_fields, exchanged_rate_value);
                                }
                                ++row_count;
                            }
                        }
                    }
                    // Rows beyond the counted mainland securities are blanked as in
                    // update_multiple_security_data, replacing only non-empty cells.
                    for (int i = row_count; i < data_grid.Items.Count; ++i)
                    {
                        var row = data_table.Rows[i];
                        for (int j = 0; j < data_table.Columns.Count; j++)
                        {
                            var cell = row[j] as CellData;
                            if (cell != null && string.IsNullOrEmpty(cell.ToString()) == false)
                            {
                                CellData cell_data = new CellData(string.Empty, BrushKeys.DataUnchanged);
                                cell_data.background_key = new List<string>() { BrushKeys.Transparent };
                                row[j] = cell_data;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void UpdateCompareChinaInfo(DataRow security_row, Security replied_security, Dictionary<Field, object> fields_data, bool isPush = false)
        {
            foreach (var item in fields_data)
            {
                // A fresh QuoteField carrying only the reply field's ID is matched against the
                // headers. On a match it is replaced by the header's own field, so the formats and
                // checks below use the column's field.
                QuoteField filed = new QuoteField(item.Key.FieldID, "", FieldDataType.BINARY, TradeClass.CASH_NORMAL);
                int head_index = -1;

                foreach (var keyValue in _column_index)
                {
                    Field filed_header = (keyValue.Value.Header as DataGridColumnHeader).Tag as Field;
                    if (filed_header.Equals(filed))
                    {
                        head_index = keyValue.Key;
                        filed = filed_header as QuoteField;
                        break;
                    }
                }

                if (head_index >= 0)
                {
                    // The first definition is the fallback when the column index is past
                    // head_list's end.
                    IDDtos def = head_list[0];
                    if (head_index <= head_list.Length - 1)
                    {
                        def = head_list[head_index];
                    }
                    string def_color_key = BrushKeys.DataFieldValue;
                    if (filed.Equals(QuoteFields.full_code))
                    {
                        // The full-code column shows the bare code, coloured with the self-stock
                        // key when the security is in SelfStock and with the plain security-name
                        // key otherwise.
                        def_color_key = NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
                        CellData h = new CellData(replied_security.Code.ToString(), def_color_key);
                        security_row[head_index] = h;

                    }
                    else if (filed.FieldID == QuoteFields.security_name.FieldID)
                    {
                        // The name colour comes from the security colour converter first; an empty
                        // key falls back to the self-stock or plain name key.
                        def_color_key = security_color_converter.GetSecurityColorKey(replied_security);
                        if (string.IsNullOrEmpty(def_color_key))
                        {
                            def_color_key = NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
                        }
                        CellData h = new CellData(Sdk.ModuleModel.FieldTextConverter.Convert(replied_security, filed, fields_data, def.Format), def_color_key);
                        security_row[head_index] = h;

                        h.security = replied_security;
                    }
                    else if (head_index < security_row.Table.Columns.Count)
                    {
                        CellData h = new CellData(Sdk.ModuleModel.FieldTextConverter.Convert(replied_security, filed, fields_data, def.Format), Sdk.ModuleModel.FieldColorKeyCoverter.Convert(replied_security, filed, fields_data, def.Color));

                        // On a push of latest, the new value is compared with the cell's previous
                        // text. A difference within CompareOffset sets no flash; otherwise a rise
                        // or fall background is attached. For example, 10.00 then 10.05 gives
                        // Rise_Brush.
                        if (isPush && filed.Equals(QuoteFields.latest))
                        {
                            CellData old_lastest = security_row[head_index] as CellData;
                            if (old_lastest != null && double.TryParse(old_lastest.value, out double pre) && double.TryParse(h.value, out double cur))
                            {
                                if (Math.Abs(cur - pre) < Weldalio.DataVisualization.Interface.ChartHelpers.CompareOffset)
                                {
                                    h.extra = null;
                                }
                                else if (cur > pre)
                                {
                                    h.extra = new CellData("background", "Rise_Brush");
                                }
                                else
                                {
                                    h.extra = new CellData("background", "fall_Brush");
                                }
                            }
                        }
                        security_row[head_index] = h;
                    }
                }
            }
        }

        private void UpdateCompareHongkongInfo(DataRow security_row, Security replied_security, Dictionary<Field, object> fields_data)
        {
            foreach (var item in fields_data)
            {
                QuoteField filed = new QuoteField(item.Key.FieldID, "", FieldDataType.BINARY, TradeClass.CASH_NORMAL);
                // Only latest and rise_percentage from the Hong Kong reply are shown. Each goes to
                // the column whose header field ID, negated as an unsigned value, equals the
                // replied field ID.
                if (filed.Equals(QuoteFields.latest) || filed.Equals(QuoteFields.rise_percentage))
                {
                    // 找到当前key对应的列
                    var key = 0;
                    var kvp = _column_index.FirstOrDefault(item => filed.FieldID == 0u - ((item.Value.Header as DataGridColumnHeader).Tag as Field).FieldID);
                    key = kvp.Key;
                    // The column definition falls back to the first one when the key is past
                    // head_list's end.
                    IDDtos def = head_list[key <= head_list.Length - 1 ? key : 0];

                    if (key < security_row.Table.Columns.Count)
                    {
                        CellData h = new CellData(Sdk.ModuleModel.FieldTextConverter.Convert(replied_security, filed, fields_data, def.Format), Sdk.ModuleModel.FieldColorKeyCoverter.Convert(replied_security, filed, fields_data, def.Color));
                        security_row[key] = h;
                    }
                }
            }
        }

        private void UpdateCompareYJL(DataRow security_row, Security cSecurity, Security hSecurity, object exchanged_rate_value)
        {
            // When the exchange rate is bad, column 7 is left untouched. Otherwise it gets either
            // the premium rate or "--".
            if (!exchanged_rate_value.IsBad())
            {
                // Both prices come from DataPool, not from the reply dictionaries, so they reflect
                // whatever the pool holds when this runs.
                double cLatest = DataPool.GetDoubleValue(cSecurity, QuoteFields.latest); //--表示大陆的最新价
                double hLatest = DataPool.GetDoubleValue(hSecurity, QuoteFields.latest);
                double exchangedRate;
                // The premium rate always goes to column 7; a layout with fewer columns gets no
                // premium cell.
                var key = 7;
                IDDtos def = key < head_list.Length ? head_list[key] : null;
                if (exchanged_rate_value.TryValueAsDouble(out exchangedRate))
                {
                    if (cLatest > 0 && hLatest > 0 && key < data_table.Columns.Count)
                    {
                        // The Hong Kong price is converted with exchangedRate/100 and the premium
                        // is taken relative to it, in percent. For example, A 12, H 10 and rate 90
                        // give an H price of 9.0 in A terms and (12-9)/9*100 = "33.33".
                        double a_h_premium_rate = (cLatest - exchangedRate / 100 * hLatest) / (exchangedRate / 100 * hLatest) * 100;
                        string def_color_key = BrushKeys.DataUnchanged;
                        // Values above 0.00001 use the rise colour and values below -0.000001 use
                        // the fall colour; anything in between is shown as unchanged.
                        if (a_h_premium_rate > 0.00001)
                        {
                            def_color_key = BrushKeys.DataRise;
                        }
                        else if (a_h_premium_rate < -0.000001)
                        {
                            def_color_key = BrushKeys.DataFall;
                        }
                        CellData h = new CellData(a_h_premium_rate.ToString("F2"), def_color_key);
                        security_row[key] = h;

                        return;
                    }
                }


                // Reached when the rate does not parse as a double, either price is not positive,
                // or the table has 7 or fewer columns; in the last case nothing is written.
                if (key < data_table.Columns.Count)
                {
                    security_row[key] = new CellData("--", BrushKeys.DataUnchanged);
                }
            }

        }

//在涨跌幅中间显示的，在这里计算AH最新与AH溢价率
        private void update_single_security_data_related(Security replied_security /*ashare */, 
                                                         Dictionary<Field, object> fields_data, 
                                                         Security hk_security, 
                                                         Dictionary<Field, object> hk_fields_data, 
                                                         object exchanged_rate_value)
        {
            // The row is found by the security's position in Securities, which is cast to a List,
            // rather than through find_security_index.
            var index = (Securities as List<Security>).IndexOf(replied_security);
            if (index < 0 || index >= data_table.Rows.Count)
            {
                return;
            }

            DataRow security_row = data_table.Rows[index];

            // The row number is always rewritten here, with the same visible_begin offset as the
            // single-security path.
            security_row[0] = new CellData($"{visible_begin + 1 + index}", BrushKeys.C2);
            UpdateCompareChinaInfo(security_row, replied_security, fields_data);
            UpdateCompareHongkongInfo(security_row, hk_security, hk_fields_data);
            // The premium rate is written last, so it overwrites anything the mainland or Hong
            // Kong steps wrote into column 7.
            UpdateCompareYJL(security_row, replied_security, hk_security, exchanged_rate_value);
        }

    }

}
