namespace Product.B2B.MelleTor
{
    /// <summary>
    /// Tab config variant that always reports intraday profit and loss as off. Where it is the
    /// active config, VeldaFenProfitMT is left out of the trading tools.
    /// </summary>
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
        public override bool EnableIntradeProfitAndLoss
        {
            get
            {
                return false;
            }
        }
    }

}
