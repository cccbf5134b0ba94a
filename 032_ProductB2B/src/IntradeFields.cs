using Weldalio.Core;

namespace Product.B2B;

/// <summary>
/// The order client's table columns that the intrade grids and calculators name. The ids are the
/// ones 041's PositionManager/ConditionOrderManager and PositionInfoItem read from the same tables;
/// the calculated ones are never sent (IntradeUtility.ResetCalculatorIds swaps them for their inputs).
/// </summary>
public static class IntradeFields
{
    public static readonly IntradeField SecurityName = IntradeField.from_ui_text("SecurityName", "xd_2103");
    public static readonly IntradeField EntrustCount = IntradeField.from_ui_text("EntrustCount", "xd_2008");
    public static readonly IntradeField OperationName = IntradeField.from_ui_text("OperationName", "xd_2109");
    public static readonly IntradeField BalanceCount = IntradeField.from_ui_text("BalanceCount", "xd_2117");
    public static readonly IntradeField AvaliableBalanceCount = IntradeField.from_ui_text("AvaliableBalanceCount", "xd_2121");
    public static readonly IntradeField CostPrice = IntradeField.from_ui_text("CostPrice", "xd_2122");
    public static readonly IntradeField MarketPrice = IntradeField.from_ui_text("MarketPrice", "xd_2124");
    public static readonly IntradeField ProfitLoss = IntradeField.from_ui_text("ProfitLoss", "xd_2147");
    public static readonly IntradeField HqMarketCode = IntradeField.from_ui_text("HqMarketCode", "xd_2290");
    public static readonly IntradeField ContractNum = IntradeField.from_ui_text("ContractNum", "xd_2291");
    public static readonly IntradeField DealCount = IntradeField.from_ui_text("DealCount", "xd_2292");
    public static readonly IntradeField EntrustPrice = IntradeField.from_ui_text("EntrustPrice", "xd_2293");
    public static readonly IntradeField TodayProfitLoss = IntradeField.from_ui_text("TodayProfitLoss", "xd_2294");

    public static readonly IntradeField CalcUndealCount = IntradeField.from_ui_text("CalcUndealCount", "CalcUndealCount");
    public static readonly IntradeField CalcProfitLoss = IntradeField.from_ui_text("CalcProfitLoss", "CalcProfitLoss");
    public static readonly IntradeField CalcTodayProfitLoss = IntradeField.from_ui_text("CalcTodayProfitLoss", "CalcTodayProfitLoss");
}
