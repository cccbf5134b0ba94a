using Weldalio.Core;

namespace Weldalio.Sdk
{
    // 重叠指示数据框X轴对应个股证券类型
    public enum OverlapKind
    {
        // 当前证券
        CurrentStock,//currentStock

        // 同市场证券
        SameMarket,
        // 市场指数
        MarketIndex,

        // 行业指数
        IndustryIndex,
        //可转债
        ConvertibleBond,

        //B股
        BStock,
        //港股
        HongKongStock,

        // 上证指数
        ShangHaiCompositeIndex,

        // 深成指数
        ShenZhengComponentIndex,

        // 创业板指
        GemIndex,

        // 恒生指数
        HengShengIndex,

        // 道琼斯指数
        DowJonesIndex,

        //自选股
        SelfStock = 12,

        // The kinds 063's overlay header tests: the related market,
        // block and index, and the trade form.
        RelateMarket,
        RelateBlock,
        RelateIndex,
        TradeForm,

        // The names 063's overlay picker and menu (VarityOverlappingControl, OverLapMenuItem) give the kinds above: an
        // overlay kept for the shown security only or for its whole market, the related market and industry indices,
        // the watch list, the Hong Kong share and the convertible bond of an A share.
        Common = CurrentStock,
        Global = SameMarket,
        CorrespondingMkt = MarketIndex,
        CorrespondingIndustry = IndustryIndex,
        CustomStock = SelfStock,
        HStock = HongKongStock,
        Conversion = ConvertibleBond,
        // The A share that the menu's B/H entry lists beside the H share and the bond; the manager finds none for an
        // A-share chart.
        AStock = 17,
    }

    // 重叠操作
    public enum OverlapOperation
    {
        // 添加证券
        Add,
        // 删除指定证券
        Remove,
        // 清除全部证券
        Clear,
        // 更新界面
        Update,

        // 隐藏副K线
        HideLine,

        // 显示副K线
        ShowLine,

        // 添加市场指数
        AddMarketIndex,

        // 添加行业指数
        AddIndustryIndex,

        //添加B股对应的可转债评级
        AddBHStockConvertibleBond,

        // 取消市场指数
        CancelMarketIndex,

        // 取消行业指数
        CancelIndustryIndex,

        //取消B股对应的可转债评级
        CancelBHStockConvertibleBond,

        //清空所有
        ClearAll,

        // The names 063's overlay picker and menu give the operations above (the automatic market, industry and B/H
        // options; the picker's delete, kind change, line hide/show and clear of the shown security; the menu's clear).
        AddAutomaticMarketIndex = AddMarketIndex,
        RemoveAutomaticMarketIndex = CancelMarketIndex,
        AddAutomaticIndustryIndex = AddIndustryIndex,
        RemoveAutomaticIndustryIndex = CancelIndustryIndex,
        AddAutomaticBHStockConvertibleBond = AddBHStockConvertibleBond,
        RemoveAutomaticBHStockConvertibleBond = CancelBHStockConvertibleBond,
        Delete = Remove,
        TitleChange = Update,
        LineHide = HideLine,
        LineShow = ShowLine,
        Reset = Clear,
        ClearOverlap = ClearAll,
    }

    // 委托交易页面点击表格时发送指令转到行情页面
    public delegate void OverlapActionDelegate(Security security, string name);
}
