/*
 * Turns header items (IDDtos) into field objects, choosing the field kind from the item's type.
 * Built fields are cached in the item's RelatedObj so later calls return the same instance. It
 * also maps one sort field to the field that holds its data, and keeps a lookup from futures
 * blocks to their markets.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas.Telsatix;
using IwencaiIdManager = Weldalio.Core.IwencaiIdManager;
using System.Collections.Generic;

namespace Weldalio.Table;

public static class TableFieldHelper
{
    private static Dictionary<Weldalio.Core.Field, Weldalio.Core.Field> _dicSortFieldToField = new Dictionary<Weldalio.Core.Field, Weldalio.Core.Field>
    {
        {QuoteFields.JLR_NEW, QuoteFields.zxjlr },
    };

    public static Weldalio.Core.Field GetRealField(Weldalio.Core.Field srcField)
    {
        // Only JLR_NEW is remapped, to zxjlr; every other field is returned as passed.
        return _dicSortFieldToField.TryGetValue(srcField, out var dstField) ? dstField : srcField;
    }
    /// <summary>
    /// 将IDDTOS数据项转换为Field对象
    /// </summary>
    /// <param name="item">要解析的HeaderItem</param>
    public static Weldalio.Core.Field GetFieldFromIDDtos(IDDtos item)
    {
        return ParseField(item);
    }

    /// <summary>
    /// 将IDDtos转换为Field
    /// </summary>
    /// <param name="item">要转换的HeaderItem</param>
    private static Weldalio.Core.Field ParseField(IDDtos item)
    {
        switch (item.Type)
        {
            case IDDtosTypes.hq:
                {
                    // Quote items are not cached: each call builds a new QuoteField from RealID,
                    // typed as Double for futures.
                    return new QuoteField((uint)item.RealID,
                        item.FieldName,
                        FieldDataType.Double,
                        TradeClass.Future);
                }
            case IDDtosTypes.DataAPI:
                return ParseToDataApiField(item);
            case IDDtosTypes.iwc:
                {
                    // A cached IwencaiField is reused; a RelatedObj of another type is replaced by
                    // the newly built field.
                    if (item.RelatedObj != null)
                    {
                        if (item.RelatedObj is IwencaiField iWenCaiField)
                            return iWenCaiField;
                    }

                    // Without IWenCai data there is nothing to build from, so the caller gets
                    // null.
                    if (item.IWenCaiData == null)
                        return null;

                    var wcField = item.ToIWenCaiField();
                    item.RelatedObj = wcField;
                    return wcField;
                }
            // A TelsaTix item with null TelsaTixData falls through to the default branch.
            case IDDtosTypes.telsatix when item.TelsaTixData != null:
                {
                    if (item.RelatedObj != null)
                    {
                        if (item.RelatedObj is TelsatixField)
                            return item.RelatedObj as TelsatixField;
                    }

                    // The field is built from RealID and cached, overwriting any RelatedObj that
                    // is not a TelsatixField.
                    var telsatixField = item.TelsaTixData.ToTelsatixField((uint)item.RealID);
                    item.RelatedObj = telsatixField;
                    return telsatixField;
                }
            default:
                // Fallback for other types and for telsatix items without data. No cached object
                // gives a plain quote field, and a cached IwencaiField is reused. Any other cached
                // object leads to a new IwencaiField built from trunk info.
                if (item.RelatedObj == null)
                    return new QuoteField((uint)item.RealID, item.FieldName, FieldDataType.Double, TradeClass.Future);
                else if (item.RelatedObj != null && item.RelatedObj is IwencaiField)
                    return item.RelatedObj as IwencaiField;
                else
                {
                    // An ID of zero gets a fresh ID from IwencaiIdManager, written back to the
                    // item so later calls keep it; the built field is not cached in RelatedObj.
                    if (item.ID == 0)
                        item.ID = IwencaiIdManager.CreateId();
                    return IwencaiField.FromTrunkInfo(item.FieldName, item.IWenCaiData.Name, (uint)item.ID);
                }
        }
    }

    /// <summary>
    /// 将IDDtos中保存的数据转换为DataApiField
    /// </summary>
    /// <param name="dDtos"></param>
    private static Weldalio.Core.Field ParseToDataApiField(IDDtos dDtos)
    {
        if (dDtos.RelatedObj != null)
        {
            if (dDtos.RelatedObj is DataApiField dataApiField)
                return dataApiField;
        }

        if (dDtos.DataAPIData == null)
            return null;

        DataApiField field = DataModelConstants.GetDataApiField((uint)dDtos.ID,
            dDtos.DataAPIData.DataAPICode.ToString());

        // An empty display name falls back to the header item's FieldName.
        if (string.IsNullOrEmpty(field.DisplayName))
            field.DisplayName = dDtos.FieldName;

        // The item's ID and RelatedObj are updated from the returned field, so the next call hits
        // the cache and the ID matches the field's FieldID.
        dDtos.ID = (int)field.FieldID;
        dDtos.RelatedObj = field;
        return field;
    }

    /// <summary>
    /// Several blocks can share a market: shang_futures and ShanghaiEngery both map to
    /// ShangHaiFutures.
    /// </summary>
    public static Dictionary<Weldalio.Core.Block, Market> BlockMarketMap = new Dictionary<Block, Market>
        {
            { Blocks.shang_futures, Markets.ShangHaiFutures},
            { Blocks.da_shang_futures, Markets.DaLianFutures},
            { Blocks.zheng_shang_futures, Markets.ZhengZhouFutures},
            { Blocks.ShanghaiEngery, Markets.ShangHaiFutures},
            { Blocks.HongKongFutures, Markets.HongKongFutures},
            { Blocks.HongKongFuturesIndex, Markets.HongKongFuturesIndex },
            { Blocks.HongKongFuturesInterestRate, Markets.HongKongFuturesInterestRate},
            { Blocks.HongKongFuturesStock, Markets.HongKongFuturesStock },
            { Blocks.HongKongFuturesOtherMarket, Markets.HongKongFuturesOtherMarket},
            { Blocks.GuangZhouFutures, Markets.GuangZhouFutures },
        };
}
