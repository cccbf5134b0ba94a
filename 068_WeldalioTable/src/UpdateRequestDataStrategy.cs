/*
 * Applies a partial data push to the table. Args1 holds values per security and field, Args2 the
 * fields involved, and Args3 Telsatix metadata keyed by data ID. Before handing the data to the
 * data layer, it chooses an immediate or normal column redraw and may clear the sorted pool. It
 * also copies refreshed Telsatix timestamps into the header items and redraws the header layout
 * when any of them match.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;

using Weldalio.Table.BaseModel;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table;

internal class UpdateRequestDataStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        // A non-dictionary Args1 yields null, which is passed on to UpdatePartData unchanged.
        Dictionary<Security, Dictionary<Weldalio.Core.Field, object>> data = args.Args1 as Dictionary<Security, Dictionary<Weldalio.Core.Field, object>>;
        bool isRequestCancle = false;
        // Starting with an empty list means a missing Args2 gives UpdateTelsatixField and
        // UpdatePartData no fields rather than null.
        var srcFields = new List<Weldalio.Core.Field>();
        if (args.Args2 != null)
        {
            // A non-list Args2 leaves srcFields null, which the Args3 branch below passes straight
            // to UpdateTelsatixField.
            srcFields = args.Args2 as List<Weldalio.Core.Field>;
            // 数据返回超时或者更新数据的时候，不会取消请求，会导致标题栏的闪烁,当前IWC对应的标题的时间戳没有发生变化，则需要取消掉请求
            if (args.MessageType == WeldalioTableEventMessageType.UpdateRequestData)
            {
                // This flag alone selects the immediate push-column redraw at the end, and it is
                // set only when Args2 is present.
                isRequestCancle = true;
            }
            else
            {
                //让计时器重新计时，让刚插入的代码不能立即返回
                weldalioTable.ScheduledTimer.Start();
                if (srcFields != null)
                {
                    // 键鼠精灵的时间戳是服务器决定，前端需要对服务器返回的时间更新到前端进行排序
                    if (srcFields.Any(id => id.IsBelongsToHQ() || id.IsBelongsToHQFinance()))
                    {
                        weldalioTable.Bussiness.SortedPool.Clear();
                        weldalioTable.Bussiness.SortedPool.SetUpdateTime();
                    }
                }
            }
        }

        if (args.Args3 != null)
        {
            var telsatixDataInfo = args.Args3 as IDictionary<string, ITelsatixMetaData>;
            if (telsatixDataInfo != null)
            {
                // The result can hold the same field twice when both its own timestamp and its
                // header's timestamp changed; looping over it again just rewrites the same values.
                var listUpdateField = UpdateTelsatixField(srcFields, telsatixDataInfo, weldalioTable.DictionaryFieldToIddtos);
                bool isTimeStampChange = false;
                List<IDDtos> loopHeader = weldalioTable.Bussiness.ListAllHeaderItems;// 需要重绘表头，带IWC的字段，后端每次更新的时间戳是客户端重新接受到请求再拷贝出来的，表头的时间戳无法刷新，如果数据下载再更新表头的时间戳
                // Each updated field is matched to header items by ID. Every match takes the
                // field's display name and becomes the field's dictionary entry, so when several
                // items match, the last one wins.
                foreach (var field in listUpdateField)
                {
                    // 更新时间戳
                    foreach (var item in loopHeader)
                    {
                        if (item.ID == field.FieldID)
                        {
                            item.FieldName = field.DisplayName;
                            isTimeStampChange = true;
                            weldalioTable.DictionaryFieldToIddtos[field] = item;
                        }
                    }

                }
                // The flag turns true on any ID match, even if the name was already equal, and the
                // header layout is then redrawn the same way ReplotHeaderStrategy does it.
                if (isTimeStampChange)
                {
                    TableColumnInfo tableColumnInfo = new TableColumnInfo();
                    tableColumnInfo = ((ITableViewInterface)weldalioTable.TableView).CalTableRowAndColumnInfo(weldalioTable.FrozenColumnCount);
                    TableBaseArgs tableargs = new TableBaseArgs() { SortOrder = weldalioTable.Bussiness.SortOrder, SortField = weldalioTable.Bussiness.SortField };
                    tableargs.tableColumnInfo = tableColumnInfo;
                    ((ITableViewInterface)weldalioTable.TableView).DrawTableLayout(tableargs, false, true);
                }
            }

        }

        ((ITableDataInterface)weldalioTable.TableData).UpdatePartData(data, srcFields, weldalioTable.HeadSchemeManager);

        if (isRequestCancle)
        {
            ((ITableViewInterface)weldalioTable.TableView).DrawPushColumnDataByFieldImmediately();
        }
        else
        {
            ((ITableViewInterface)weldalioTable.TableView).DrawPushColumnDataByField();
        }
        return true;
    }

    /// <summary>
    /// Syncs each TelsatixField with its metadata: timestamp, display name, value type and unit. The
    /// display name has the form "ShowName[Timestamp]", e.g. "PE[20240101]".
    /// </summary>
    public List<Weldalio.Core.Field> UpdateTelsatixField(List<Weldalio.Core.Field> listField, IDictionary<string, ITelsatixMetaData> metaDataInfos,
        Dictionary<Weldalio.Core.Field, IDDtos> dictionaryFieldToIddtos)
    {
        List<Weldalio.Core.Field> updateFieldValue = new List<Weldalio.Core.Field>();
        // Fields that are not TelsatixField, or whose DataId has no metadata entry, are skipped.
        foreach (var field in listField)
        {
            if (field is Weldalio.Sdk.Datas.Telsatix.TelsatixField)
            {
                var telsatixField = field as Weldalio.Sdk.Datas.Telsatix.TelsatixField;
                if (metaDataInfos.TryGetValue(telsatixField.DataId, out var telsatixMetaData))
                {
                    var wcMetaData = telsatixMetaData.GetWencaiMetaDataInfo(null);
                    // Null Wencai metadata skips the field entirely, leaving its type and unit
                    // untouched.
                    if (wcMetaData == null) continue;
                    // The field's own timestamp changes only when the lowest Option bit is set:
                    // Option 3 updates, Option 2 does not. With ShowName "PE" and new timestamp t,
                    // the name becomes "PE[t]".
                    if (telsatixField.Timestamp != wcMetaData.Timestamp && (telsatixField.Option & 0b1) == 0b1)
                    {
                        telsatixField.Timestamp = wcMetaData.Timestamp;
                        telsatixField.DisplayName = telsatixField.ShowName + "[" + telsatixField.Timestamp + "]";
                        updateFieldValue.Add(telsatixField);
                    }

                    // 同时需要更新表头的值
                    if (dictionaryFieldToIddtos.TryGetValue(field, out var idDtos))
                    {
                        // The header copy is checked whatever the Option bit is, so a field can be
                        // added a second time here.
                        if (idDtos.TelsaTixData.TimeStamp != wcMetaData.Timestamp)
                        {
                            idDtos.TelsaTixData.TimeStamp = wcMetaData.Timestamp;
                            idDtos.TelsaTixData.DisplayName = telsatixField.ShowName + "[" + wcMetaData.Timestamp + "]";
                            updateFieldValue.Add(telsatixField);
                        }
                    }

                    // The type changes only for a non-empty, different value, while the unit is
                    // overwritten every time, even with an empty value.
                    if (!string.IsNullOrEmpty(wcMetaData.ValueType) && telsatixField.type != wcMetaData.ValueType)
                    {
                        telsatixField.type = wcMetaData.ValueType;
                    }

                    telsatixField.unit = wcMetaData.Unit;
                }
            }
        }

        // Type and unit changes alone do not add a field to this list.
        return updateFieldValue;
    }
}
