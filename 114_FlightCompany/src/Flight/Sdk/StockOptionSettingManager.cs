namespace Flight.Sdk
{
    /// <summary>
    /// The stock options' trade settings, kept beside the futures' ones in SettingManager.
    /// </summary>
    public static class StockOptionSettingManager
    {
        /// <summary>
        /// The signed-in person's default order lots of a stock option variety, kept under
        /// "StockOptionLots/{type}"; empty when none is set.
        /// </summary>
        public static string GetLotsByVariety(string type)
        {
            return SettingManager.Instance.GetValue($"StockOptionLots/{type}", string.Empty);
        }
    }
}
