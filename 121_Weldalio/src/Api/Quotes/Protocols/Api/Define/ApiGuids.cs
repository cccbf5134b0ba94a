namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    /// <summary>
    /// Callback identifiers for market-data pushes and subscriptions; they are matched by value, so
    /// changing one breaks any pairing that relies on it.
    /// </summary>
    public static class ApiGuids
    {
        #region CallbackGuids

        /// <summary>
        /// Stream callbacks for each trading session of realtime, candle, trend and tick data.
        /// </summary>
        public static readonly Guid IntradayRealtime = Guid.Parse("11650675-7EA5-4AAA-967B-DBE80AE965B3"); //> CallbackGuids MarketData IntradayRealtime

        public static readonly Guid PreMarketRealtime = Guid.Parse("56D3AA21-7E93-48AC-99FE-E337C649443E"); //> CallbackGuids MarketData PreMarketRealtime

        public static readonly Guid PostMarkeRealtimet = Guid.Parse("6E80AA51-CE8E-40C9-9F1C-D04C45A7E05D"); //> CallbackGuids MarketData PostMarkeRealtimet

        public static readonly Guid IntradayCandle = Guid.Parse("DA37EAAE-2629-4007-8A8A-9BF1B9CE06E4"); //> CallbackGuids MarketData IntradayCandle

        public static readonly Guid IntradayTrend = Guid.Parse("ACCC4EC6-8798-4063-9EF4-BE9117FE4B10"); //> CallbackGuids MarketData IntradayTrend

        public static readonly Guid PreMarketTrend = Guid.Parse("BB138CDE-46DB-4A3F-8EF3-4E7D60770E97"); //> CallbackGuids MarketData PreMarketTrend

        public static readonly Guid PostMarketTrend = Guid.Parse("42DA856D-4802-406F-8E15-87BECEEAB67B"); //> CallbackGuids MarketData PostMarketTrend

        public static readonly Guid IntradayTick = Guid.Parse("3A11C26C-3FC9-4C20-A9C6-374F9E175C0E"); //> CallbackGuids MarketData IntradayTick

        public static readonly Guid PreMarketTick = Guid.Parse("5A572A84-EE73-4F91-BD7F-3E96FF0CF209"); //> CallbackGuids MarketData PreMarketTick

        public static readonly Guid PostMarketTick = Guid.Parse("F46AE479-7CF3-4710-A426-3F2C5EB20DE2"); //> CallbackGuids MarketData PostMarketTick

        public static readonly Guid CodeStatus = Guid.Parse("C70CADFE-4ED8-425B-A72F-34AE89435DA6"); //> CallbackGuids MarketData CodeStatus

        public static readonly Guid Sort = Guid.Parse("2E189C79-7E49-4156-AEBF-E18A10A47D06"); //> CallbackGuids MarketData Sort

        public static readonly Guid Telsatix = Guid.Parse("B7D6BB68-D65B-4D56-B43D-3F2164BFE5EF"); //> CallbackGuids MarketData Telsatix


        #endregion


        /// <summary>
        /// Subscribe identifiers are distinct from the stream callbacks above, even for the same
        /// data kind.
        /// </summary>
        public static readonly Guid SubscribeCodeStatus = Guid.Parse("9D83B7B4-4F7B-4933-8B0E-750ACB0ECD73"); //> CallbackGuids MarketData SubscribeCodeStatus

        public static readonly Guid SubscribeRealtime = Guid.Parse("A7B3FAC6-E072-4A22-8B17-E6EC0DBE9D40"); //> CallbackGuids MarketData SubscribeRealtime

        public static readonly Guid SubscribeRealtimePreMarket = Guid.Parse("722AE131-4B87-4A98-BC04-04A038C6C506"); //> CallbackGuids MarketData SubscribeRealtimePreMarket

        public static readonly Guid SubscribeRealtimePostMarket = Guid.Parse("B0A14CA3-1D4B-4654-8637-E3B30C19359E"); //> CallbackGuids MarketData SubscribeRealtimePostMarket

        public static readonly Guid SubscribeStockPersonalMessage = Guid.Parse("D5EF71EA-4879-49BA-9E80-F12052409708"); //> CallbackGuids MarketData SubscribeStockPersonalMessage

        public static readonly Guid SubscribePreMarketTick = Guid.Parse("CC116315-0F8C-49C4-B947-63214F7D8DE2"); //> CallbackGuids MarketData SubscribePreMarketTick

        public static readonly Guid SubscribePostMarketTick = Guid.Parse("90B48CA4-D604-487E-A265-1E665180DED2"); //> CallbackGuids MarketData SubscribePostMarketTick

        public static readonly Guid SubscribeIntradayTick = Guid.Parse("010A7918-38B2-473E-850A-DE0A873E271E"); //> CallbackGuids MarketData SubscribeIntradayTick

        public static readonly Guid SubscribePreMarketTrend = Guid.Parse("57B5ED4D-4B73-460F-A044-431DF996AF28"); //> CallbackGuids MarketData SubscribePreMarketTrend

        public static readonly Guid SubscribePostMarketTrend = Guid.Parse("7017A29D-A92E-4418-A81E-AA5F62BA60B6"); //> CallbackGuids MarketData SubscribePostMarketTrend

        public static readonly Guid SubscribeIntradayTrend = Guid.Parse("4CAEF9BD-DD92-46D5-8DA5-6266504F4DC1"); //> CallbackGuids MarketData SubscribeIntradayTrend

        public static readonly Guid SubscribeIntradayCandle = Guid.Parse("D51A1B72-0F01-4A90-A7AC-7CF611CAEEA2"); //> CallbackGuids MarketData SubscribeIntradayCandle

        public static readonly Guid SubscribeStockWatch = Guid.Parse("8A87053F-65E7-418B-8E78-95AFAF6004DA"); //> CallbackGuids MarketData SubscribeStockWatch

        public static readonly Guid SubscribeOptionBlock = Guid.Parse("019E89AA-05F9-459C-8AAB-0793DD12CF74"); //> CallbackGuids MarketData SubscribeOptionBlock
    }
}
