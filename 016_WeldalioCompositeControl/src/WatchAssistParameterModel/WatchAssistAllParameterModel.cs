using Weldalio.CompositeControl.WatchAssist;

namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 盯盘助手参数集合: the parameters of every alert kind of one watch assistant. The futures and
    /// option models set their defaults in their constructors from the values below; the settings
    /// page binds each panel to one of these models and WatchAssistManager keeps them in the
    /// configuration.
    /// </summary>
    public class WatchAssistAllParameterModel
    {
        /// <summary>Big trades: the hand count and the multiple of the average trade.</summary>
        public const double FuturesBigBuySellDefaultHand = 10;
        public const double FuturesBigBuySellDefaultMultiple = 5;
        /// <summary>The options stay at the type's default.</summary>
        public const double OptionBigBuySellDefaultHand = default;
        public const double OptionBigBuySellDefaultMultiple = default;

        /// <summary>Range volume alerts: the average hand count and the change.</summary>
        public const double HandAverageVolumnDefaultVal = 6;
        public const double ChangePrecentDefaultVal = 1;
        /// <summary>The balanced range: a change between these two bounds.</summary>
        public const double LeftChangeDefaultValue = -0.01;
        public const double RightChangeDefaultValue = 0.01;

        /// <summary>The one-minute rise/fall threshold (a fraction).</summary>
        public const double FuturesFallRiseLeftDefaultVal = 0.01;
        public const double OptionFallRiseLeftDefaultVal = default;

        /// <summary>Limit-board resting orders shrinking: by hands or by percent.</summary>
        public const double RestingOrderHandDecreaseDefaultVal = 100;
        public const double RestingOrderPercentDecreaseDefaultVal = 30;

        /// <summary>Rise/fall over and fast rise/fall.</summary>
        public const double OtherParaChangePercent = 10;

        public WatchAssistBigBuyModel WatchAssistBigBuyModel { get; set; } = new WatchAssistBigBuyModel();
        public WatchAssistBigSellModel WatchAssistBigSellModel { get; set; } = new WatchAssistBigSellModel();
        public WatchAssistRangeVolumeRiseModel WatchAssistRangeVolumeRiseModel { get; set; } = new WatchAssistRangeVolumeRiseModel();
        public WatchAssistRangeVolumeFallModel WatchAssistRangeVolumeFallModel { get; set; } = new WatchAssistRangeVolumeFallModel();
        public WatchAssistRangeVolumeBalanceModel WatchAssistRangeVolumeBalanceModel { get; set; } = new WatchAssistRangeVolumeBalanceModel();
        public WatchAssistRiseQuicklyModel WatchAssistRiseQuicklyModel { get; set; } = new WatchAssistRiseQuicklyModel();
        public WatchAssistFallQuicklyModel WatchAssistFallQuicklyModel { get; set; } = new WatchAssistFallQuicklyModel();
        public WatchAssistTopRiseVolumeSlumpModel WatchAssistTopRiseVolumeSlumpModel { get; set; } = new WatchAssistTopRiseVolumeSlumpModel();
        public WatchAssistTopFallVolumeSlumpModel WatchAssistTopFallVolumeSlumpModel { get; set; } = new WatchAssistTopFallVolumeSlumpModel();
        public WatchAssistRiseThanModel WatchAssistRiseThanModel { get; set; } = new WatchAssistRiseThanModel();
        public WatchAssistFallThanModel WatchAssistFallThanModel { get; set; } = new WatchAssistFallThanModel();
        public WatchAssistFastRiseModel WatchAssistFastRiseModel { get; set; } = new WatchAssistFastRiseModel();
        public WatchAssistFastFallModel WatchAssistFastFallModel { get; set; } = new WatchAssistFastFallModel();

        /// <summary>
        /// A stored model may lack alert kinds (a file written before they were added, or a null in
        /// it): each missing one takes the defaults of the range's model (futures for FuturesWatch and Futures,
        /// options otherwise).
        /// </summary>
        public void CheckAndCorrectModel(WatchRange watchRange)
        {
            WatchAssistAllParameterModel defaults = watchRange == WatchRange.FuturesWatch || watchRange == WatchRange.Futures
                ? new FuturesWatchAssistAllParameterModel()
                : new OptionWatchAssistAllParameterModel();
            WatchAssistBigBuyModel ??= defaults.WatchAssistBigBuyModel;
            WatchAssistBigSellModel ??= defaults.WatchAssistBigSellModel;
            WatchAssistRangeVolumeRiseModel ??= defaults.WatchAssistRangeVolumeRiseModel;
            WatchAssistRangeVolumeFallModel ??= defaults.WatchAssistRangeVolumeFallModel;
            WatchAssistRangeVolumeBalanceModel ??= defaults.WatchAssistRangeVolumeBalanceModel;
            WatchAssistRiseQuicklyModel ??= defaults.WatchAssistRiseQuicklyModel;
            WatchAssistFallQuicklyModel ??= defaults.WatchAssistFallQuicklyModel;
            WatchAssistTopRiseVolumeSlumpModel ??= defaults.WatchAssistTopRiseVolumeSlumpModel;
            WatchAssistTopFallVolumeSlumpModel ??= defaults.WatchAssistTopFallVolumeSlumpModel;
            WatchAssistRiseThanModel ??= defaults.WatchAssistRiseThanModel;
            WatchAssistFallThanModel ??= defaults.WatchAssistFallThanModel;
            WatchAssistFastRiseModel ??= defaults.WatchAssistFastRiseModel;
            WatchAssistFastFallModel ??= defaults.WatchAssistFastFallModel;
        }
    }
}
