namespace Weldalio.Sdk
{
    /// <summary>
    /// The analytics ids that 016's ChartSettingControl sends its settings' clicks under (through
    /// BratenorControl).
    /// </summary>
    public enum ModuleFunctionIDS
    {
        BasicInfoPage_ContractSettlementPriceClick = 458793,
        QuotationPage_CoordinateSetting_SubChartEscape = 458794,
        BasicInfoPage_DrawLineCrossPeriodClick = 458795,
    }
}
