/*
 * Gathers all futures watch-assistant parameter sets into one object. Each of its thirteen
 * properties starts with a fresh instance, so none is null until a caller assigns one. Seven of
 * the types are aliases that reuse the watch-assist parameter models from the composite-control
 * namespace under futures names. The six classes declared below hold only data and have no
 * behaviour.
 */
using FuturesWatchAssistRangeVolumeBalanceModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRangeVolumeBalanceModel;
using FuturesWatchAssistRangeVolumeFallModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRangeVolumeFallModel;
using FuturesWatchAssistRangeVolumeRiseModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRangeVolumeRiseModel;
using FuturesWatchAssistRiseQuicklyModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRiseQuicklyModel;
using FuturesWatchAssistRiseThanModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistRiseThanModel;
using FuturesWatchAssistTopFallVolumeSlumpModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistTopFallVolumeSlumpModel;
using FuturesWatchAssistTopRiseVolumeSlumpModel = Weldalio.CompositeControl.WatchAssistParameterModel.WatchAssistTopRiseVolumeSlumpModel;
namespace Weldalio.Widgets.FuturesWatchAssist.FuturesWatchAssistParameterModel
{
    /// <summary>
    /// 期货盯盘助手参数集合
    /// </summary>
    public class FuturesWatchAssistAllParameterModel
    {
        /// <summary>
        /// The big-buy and big-sell settings each pair two threshold values with two radio flags.
        /// The code that reads the flags decides which value applies, and nothing here stops both
        /// flags from being true at once.
        /// </summary>
        public FuturesWatchAssistBigBuyModel FuturesWatchAssistBigBuyModel { get; set; } = new FuturesWatchAssistBigBuyModel();
        public FuturesWatchAssistBigSellModel FuturesWatchAssistBigSellModel { get; set; } = new FuturesWatchAssistBigSellModel();
        public FuturesWatchAssistFallQuicklyModel FuturesWatchAssistFallQuicklyModel { get; set; } = new FuturesWatchAssistFallQuicklyModel();
        public FuturesWatchAssistFallThanModel FuturesWatchAssistFallThanModel { get; set; } = new FuturesWatchAssistFallThanModel();
        /// <summary>
        /// This property and the next six use the aliased composite-control models, so their
        /// members are defined there rather than in this file.
        /// </summary>
        public FuturesWatchAssistRangeVolumeBalanceModel FuturesWatchAssistRangeVolumeBalanceModel { get; set; } = new FuturesWatchAssistRangeVolumeBalanceModel();
        public FuturesWatchAssistRangeVolumeFallModel FuturesWatchAssistRangeVolumeFallModel { get; set; } = new FuturesWatchAssistRangeVolumeFallModel();
        public FuturesWatchAssistRangeVolumeRiseModel FuturesWatchAssistRangeVolumeRiseModel { get; set; } = new FuturesWatchAssistRangeVolumeRiseModel();
        public FuturesWatchAssistRiseQuicklyModel FuturesWatchAssistRiseQuicklyModel { get; set; } = new FuturesWatchAssistRiseQuicklyModel();
        public FuturesWatchAssistRiseThanModel FuturesWatchAssistRiseThanModel { get; set; } = new FuturesWatchAssistRiseThanModel();
        public FuturesWatchAssistTopFallVolumeSlumpModel FuturesWatchAssistTopFallVolumeSlumpModel { get; set; } = new FuturesWatchAssistTopFallVolumeSlumpModel();
        public FuturesWatchAssistTopRiseVolumeSlumpModel FuturesWatchAssistTopRiseVolumeSlumpModel { get; set; } = new FuturesWatchAssistTopRiseVolumeSlumpModel();
        /// <summary>
        /// The fast-rise and fast-fall sets are declared below and each holds a single double.
        /// </summary>
        public FuturesWatchAssistFastRiseModel FuturesWatchAssistFastRiseModel { get; set; } = new FuturesWatchAssistFastRiseModel();
        public FuturesWatchAssistFastFallModel FuturesWatchAssistFastFallModel { get; set; } = new FuturesWatchAssistFastFallModel();

    }
    /// <summary>
    /// 大笔买入
    /// </summary>
    public class FuturesWatchAssistBigBuyModel
    {
        /// <summary>
        /// The value that goes with HandRadio.
        /// </summary>
        public double HandVolumn { get; set; }
        /// <summary>
        /// The value that goes with MultipleRadio.
        /// </summary>
        public double MultipleVolumn { get; set; }
        /// <summary>
        ///手数
        /// </summary>
        public bool HandRadio { get; set; }
        /// <summary>
        ///倍数
        /// </summary>
        public bool MultipleRadio { get; set; }
    }
    /// <summary>
    /// 大笔卖出
    /// </summary>
    public class FuturesWatchAssistBigSellModel
    {
        /// <summary>
        /// Same layout as the big-buy model, with separate values for the sell side.
        /// </summary>
        public double HandVolumn { get; set; }
        public double MultipleVolumn { get; set; }
        /// <summary>
        ///手数
        /// </summary>
        public bool HandRadio { get; set; }
        /// <summary>
        ///倍数
        /// </summary>
        public bool MultipleRadio { get; set; }
    }
    /// <summary>
    /// 有效急速下跌
    /// </summary>
    public class FuturesWatchAssistFallQuicklyModel
    {
        /// <summary>
        /// An adjustable pair; both start at 0 because they have no initializer.
        /// </summary>
        public double LeftChangeValue { get; set; }
        public double RightChangeValue { get; set; }

        /// <summary>
        /// Unlike the other members, these are public fields rather than properties, so WPF data
        /// binding, which works only on properties, can't bind them. They start at 0.005 and 0.1
        /// rather than 0.
        /// </summary>
        public double LeftLimit = 0.005;
         public double RightLimit = 0.1;
    }
    /// <summary>
    /// 跌幅超过设置
    /// </summary>
    public class FuturesWatchAssistFallThanModel
    {
        /// <summary>
        /// A single threshold that starts at 0.
        /// </summary>
        public double ChangePercent { get; set; }
    }
    /// <summary>
    /// 急速下跌
    /// </summary>
    public class FuturesWatchAssistFastFallModel
    {
        /// <summary>
        /// Same shape as the fall-than model: one double that starts at 0.
        /// </summary>
        public double ChangePercent { get; set; }
    }
    /// <summary>
    /// 急速上涨
    /// </summary>
    public class FuturesWatchAssistFastRiseModel
    {
        /// <summary>
        /// Mirrors the fast-fall model for the rising direction.
        /// </summary>
        public double ChangePercent { get; set; }
    }

}
