namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The trend chart's trade price cage setting (TradePriceCageMenuItem): tells its host the saved
    /// display mode at start (PriceCageSettingChanged with IsInit set), as a change of mode does.
    /// </summary>
    public interface ITrendPriceCage
    {
        void InitConfig();
    }
}
