/*
 * Handles the table's data, layout and scrolling events; each strategy acts on the table passed in
 * and returns true. The data-update strategy merges pushed or requested values into the table
 * data. When TelsaTix metadata arrives with a new timestamp, it first renames the matching headers
 * and redraws the layout. The security-change strategy reports the new visible securities, then
 * sizes the vertical scrollbar on the UI thread against the total count in Args2.
 */
using Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 更新请求数据命令逻辑
    /// </summary>
    public class UpdateRequestDataStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            // Args1 must be the per-security field values; any other object yields null.
            Dictionary<Security, Dictionary<Field, object>> requestData = args.Args1 as Dictionary<Security, Dictionary<Field, object>>;
            var isInitRequestData = false;
            // Stays empty when Args2 is null, so no timer starts and only the request data is
            // merged.
            List<Field> listFields = new List<Field>();
            //订阅推送
            if (args.Args2 != null)
            {
                listFields = args.Args2 as List<Field>;
                //如果是推送的字段则不画全量的列
                if (args.MessageType == WeldalioTableEventMessageType.UpdateRequestData)
                {
                    // This flag makes the pushed columns be drawn after the merge below.
                    isInitRequestData = true;
                }
                else
                {
                    // Any other message type with fields starts the scheduled timer and skips that
                    // pushed-column drawing.
                    weldalioTable.ScheduledTimer.Start();
                }
            }

            // Args3 carries TelsaTix metadata, and the headers are redrawn only when a display name
            // has actually changed.
            if (args.Args3 != null)
            {
                if (args.Args3 is IDictionary<string, ITelsatixMetaData> metaDataInfos)
                {
                    List<Field> updateField = UpdateTelsatixField(listFields, metaDataInfos, weldalioTable.DictionaryFieldToIddtos);
                    var isNeedToUpdateHeaderItem = false;
                    // 刷新表头
                    List<IDDtos> allheadItems = weldalioTable.Bussiness.ListAllHeaderItems;
                    // Every header whose ID equals the field's ID is renamed, and the dictionary
                    // entry for that field ends up pointing at the last such header.
                    foreach (var field in updateField)
                    {
                        foreach (var item in allheadItems)
                        {
                            if (item.ID == field.FieldID)
                            {
                                item.FieldName = FieldEx.GetFieldDisplayName(field);
                                isNeedToUpdateHeaderItem = true;
                                weldalioTable.DictionaryFieldToIddtos[field] = item;
                            }
                        }
                    }

                    // Redraws with the current sort field and order, the same steps as
                    // ReplotHeaderStrategy.
                    if (isNeedToUpdateHeaderItem)
                    {
                        TableColumnInfo tableColumnInfo = new TableColumnInfo();
                        tableColumnInfo = weldalioTable.TableView.CalTableRowAndColumnInfo(weldalioTable.FrozenColumnCount);
                        var param = new TableBaseArgs() { SortOrder = weldalioTable.Bussiness.SortOrder, SortField = weldalioTable.Bussiness.SortField };
                        param.tableColumnInfo = tableColumnInfo;
                        weldalioTable.TableView.DrawTableLayout(param, false);
                    }
                }
            }

            // Runs whether or not Args3 was given, after any header redraw above.
            weldalioTable.TableData.UpdatePartData(requestData, listFields, weldalioTable.HeadSchemeManager);
            if (isInitRequestData)
            {
                weldalioTable.TableView.DrawPushColumnDataByField();
            }
            return true;
        }

        public List<Field> UpdateTelsatixField(List<Field> listField, IDictionary<string, ITelsatixMetaData> metaDataInfos, Dictionary<Field, IDDtos> dictionaryFieldToIddtos)
        {
            List<Field> updateField = new List<Field>();
            // Only TelsatixField entries are updated, and other fields are skipped.
            foreach (var attr in listField)
            {
                if (attr is TelsatixField)
                {
                    TelsatixField telsatixField = attr as TelsatixField;
                    // Fields whose DataId has no metadata, or whose metadata is not a
                    // TelsatixMetaData, keep their current values.
                    if (metaDataInfos.TryGetValue(telsatixField.DataId, out var metaData))
                    {
                        if (metaData is TelsatixMetaData metaInfo)
                        {
                            // Only the first market entry is used; an empty list leaves the field
                            // untouched.
                            var metaDatum = metaInfo.Markets.FirstOrDefault();
                            if (metaDatum != null)
                            {
                                // Example: with ShowName N, a stored timestamp T1 and metadata T2,
                                // an Option of 3 sets Timestamp to T2 and DisplayName to N[T2],
                                // while an Option of 2 skips this step.
                                if (telsatixField.Timestamp != metaDatum.Timestamp && (telsatixField.Option & 1) == 1)
                                {
                                    telsatixField.Timestamp = metaDatum.Timestamp;
                                    telsatixField.DisplayName = $"{telsatixField.ShowName}[{telsatixField.Timestamp}]";
                                    updateField.Add(telsatixField);

                                }
                                // The header's stored TelsaTix data is also kept in step, even when
                                // bit 0 of Option is clear. In that case the field can be added to
                                // the result twice.
                                if (dictionaryFieldToIddtos.TryGetValue(attr, out var iDto))
                                {
                                    // Compared with the header's own stored timestamp rather than
                                    // the field's, so this can still fire right after the field's
                                    // timestamp was updated above.
                                    if (iDto.TelsaTixData.TimeStamp != metaDatum.Timestamp)
                                    {
                                        iDto.TelsaTixData.TimeStamp = metaDatum.Timestamp;
                                        iDto.TelsaTixData.DisplayName = $"{telsatixField.ShowName}[{metaDatum.Timestamp}]";
                                        updateField.Add(telsatixField);
                                    }
                                }
                                // Type changes only when the metadata gives a non-empty ValueType,
                                // while unit is overwritten every time; neither change adds the
                                // field to the result, so neither triggers a header redraw.
                                if (!string.IsNullOrEmpty(metaDatum.ValueType))
                                {
                                    if (telsatixField.type != metaDatum.ValueType)
                                    {
                                        telsatixField.type = metaDatum.ValueType;
                                    }
                                }
                                telsatixField.unit = metaDatum.Unit;
                            }
                        }
                    }

                }
            }
            return updateField;
        }
    }

    /// <summary>
    /// 清空列数据策略
    /// </summary>
    public class CleanColumnDataStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            // Replots the current request's data with fixed flag values.
            weldalioTable.PlotTableData(false, weldalioTable.TableData.GetCurrentRequestID(), true, true, true);
            return true;
        }
    }

    /// <summary>
    /// 双击鼠标策略
    /// 双击鼠标以后触发
    /// </summary>
    public class DoubleClickStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            weldalioTable.HandleDoubleClick();
            return true;
        }
    }

    /// <summary>
    /// 刷新表头策略
    /// </summary>
    public class ReplotHeaderStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            TableColumnInfo tableColumnInfo = new TableColumnInfo();
            // The layout is recomputed from the frozen column count and drawn with the current
            // sort field and order.
            tableColumnInfo = weldalioTable.TableView.CalTableRowAndColumnInfo(weldalioTable.FrozenColumnCount);
            var param = new TableBaseArgs() { SortOrder = weldalioTable.Bussiness.SortOrder, SortField = weldalioTable.Bussiness.SortField };
            param.tableColumnInfo = tableColumnInfo;
            weldalioTable.TableView.DrawTableLayout(param, false);
            return true;
        }
    }

    /// <summary>
    /// 调整列长度策略
    /// </summary>
    public class ReSizeColumnWidthStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            // Hands the resize off as a new request with fixed flag values.
            weldalioTable.StartRequestAsync(false, false, true, true, true);
            return true;
        }
    }

    /// <summary>
    /// 数据请求策略
    /// </summary>
    public class DataReturnStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            // Args1 must be a boxed int; any other value, null included, makes the unboxing cast
            // throw.
            weldalioTable.OnDataReturn((int)args.Args1, false, true);
            return true;
        }
    }

    /// <summary>
    /// 证券变动通知表格控件策略
    /// 表格请求通过args.Args2的形式下载数据
    /// </summary>
    public class SecurityChangeStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            var requestSecurities = args.Args1 as List<Security>;
            // A missing or wrongly typed list returns early without touching the table.
            if (requestSecurities == null)
            {
                return true;
            }
            
            // Args2 must be a boxed int holding the total count that the visible list is compared
            // with below.
            weldalioTable.InvokeSecuritiesChanged(requestSecurities, (int)args.Args2);
            // Dispatcher.Invoke runs the block on the UI thread and waits for it, since the block
            // changes WPF controls.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // When the list covers the whole total, the scrollbar is hidden and the layout is
                // recalculated from the current start row; otherwise the scrollbar is shown.
                if (requestSecurities.Count >= (int)args.Args2)
                {
                    if (weldalioTable.VScrollBar.Visibility != Visibility.Collapsed)
                    {
                        weldalioTable.VScrollBar.Visibility = Visibility.Collapsed;
                        weldalioTable.UpdateLayout();
                    }

                    // 重新计算请求位置和一屏请求参数
                    var param = new TableBaseArgs() { SortOrder = weldalioTable.Bussiness.SortOrder, SortField = weldalioTable.Bussiness.SortField, RowBeginIndex = weldalioTable.RowBeginIndex };
                    weldalioTable.RecalculateLayout(param);
                }
                else if (weldalioTable.VScrollBar.Visibility != Visibility.Visible)
                {
                    weldalioTable.VScrollBar.Visibility = Visibility.Visible;
                }

                // Example: a total of 100 with 20 securities gives a range of 0 to 80 and a
                // viewport of 20; with 30 securities and a total of 25, the maximum is clamped to
                // 0.
                weldalioTable.SetScrollbarMaxMin(weldalioTable.VScrollBar, Math.Max(0, (int)args.Args2 - requestSecurities.Count), 0, requestSecurities.Count);
                // Kept at least 1, so an empty list still pages by one row.
                weldalioTable.VScrollBar.LargeChange = Math.Max(1, requestSecurities.Count);
                if (weldalioTable.Bussiness != null)
                {
                    weldalioTable.Bussiness.VisibleRowCount = requestSecurities.Count;
                }

                // An empty list starts the scheduled timer after the scrollbar is reset.
                if (requestSecurities.Count == 0)
                {
                    weldalioTable.ScheduledTimer.Start();
                }
            });

            return true;
        }
    }
}
