namespace Weldalio.Widgets
{
    /// <summary>
    /// A market group the limit-up pages can show (MarketSelection's check boxes): Shanghai and
    /// Shenzhen stocks, the sci-tech boards, ST stocks and new listings.
    /// </summary>
    public enum SelectedMarketType
    {
        ShowSHSZStocks,
        ShowSciTech,
        ShowSTStocks,
        ShowIPO,
        // The check box "GEM2STAR" selects the ChiNext (GEM) and STAR boards together (076 ReviewLimitUp).
        ChiNext = ShowSciTech,
        Star = ShowSciTech,
    }
}
