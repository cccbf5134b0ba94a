namespace Weldalio.Interface
{
    /// <summary>
    /// The option strategies by type: the catalogue's (None to IronCondorPotSell) and those that
    /// the option pages and trade windows test for.
    /// </summary>
    public enum OptionStrategyType
    {
        None,
        SingleLeg,
        SingleCall,
        SinglePot,
        CoveredByCall,
        ProtectivePut,
        BullPotSpread,
        BullCallSpread,
        BearCallSpread,
        BearPotSpread,
        ButterflySpreadBuy,
        ButterflySpreadPot,
        ButterflySpreadCallSell,
        ButterflySpreadPotSell,
        StraddleBuy,
        StranglesBuy,
        Collar,
        SingleCallSell,
        SinglePotSell,
        StraddleSell,
        StranglesSell,
        IronCondorCall,
        IronCondorPot,
        IronCondorCallSell,
        IronCondorPotSell,
        SingleHand,
        OptionStraddle,
        VirtualOptionStraddle,
        CalendarSpreadStrategy,
        StraddleStrategy,
        VerticalSpreadedOptionsStrategy,
        NormalOptionsStrategy,
        DIY,
        Loss,
        BasicCoveredCall,
        BasicDogfall,
        BasicSyntheticFuture,
        ConditionBullVertical,
        ConditionBearVertical,
        BuyCoveredCall,
        BuyCoveredPut,
        SynthesisFuture,
        BoxSpreadStrategy
    }

    /// <summary>
    /// The lists of a strategy's OptionLegsFormDic.
    /// </summary>
    public enum OptionLegsFormType
    {
        First,
        Second,
        Sender,
        IsBuy,
        BuyOrSale,
        OptionLegs,
        CallOrPut,
        TradeDirection,
        StockOptionCombinations
    }
}
