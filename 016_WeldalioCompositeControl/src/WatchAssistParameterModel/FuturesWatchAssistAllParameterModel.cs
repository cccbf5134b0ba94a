/*
 * Builds the futures variant of the watch-assist parameter set by overwriting, in the constructor,
 * the defaults of the sub-models held by WatchAssistAllParameterModel. The base constructor runs
 * before this body, so every value assigned here replaces whatever the base set for the same
 * property, while sub-models not touched here keep their base values.
 */
namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 期货盯盘助手参数模型
    /// </summary>
    public class FuturesWatchAssistAllParameterModel : WatchAssistAllParameterModel
    {
        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public FuturesWatchAssistAllParameterModel()
        {
            // Big buy and big sell get the same futures hand and multiple thresholds, with the
            // multiple option selected.
            WatchAssistBigBuyModel.HandVolumn = FuturesBigBuySellDefaultHand;
            WatchAssistBigBuyModel.MultipleVolumn = FuturesBigBuySellDefaultMultiple;
            WatchAssistBigBuyModel.MultipleRadio = true;
            WatchAssistBigSellModel.HandVolumn = FuturesBigBuySellDefaultHand;
            WatchAssistBigSellModel.MultipleVolumn = FuturesBigBuySellDefaultMultiple;
            WatchAssistBigSellModel.MultipleRadio = true;
            // The three range-volume models share one average-hand default; rise and fall add a
            // change percent, balance a left and right change pair.
            WatchAssistRangeVolumeRiseModel.HandAverageVolumn = WatchAssistAllParameterModel.HandAverageVolumnDefaultVal;
            WatchAssistRangeVolumeRiseModel.ChangePercent = ChangePrecentDefaultVal;
            WatchAssistRangeVolumeFallModel.HandAverageVolumn = HandAverageVolumnDefaultVal;
            WatchAssistRangeVolumeFallModel.ChangePercent = ChangePrecentDefaultVal;
            WatchAssistRangeVolumeBalanceModel.HandAverageVolumn = HandAverageVolumnDefaultVal;
            WatchAssistRangeVolumeBalanceModel.LeftChangeValue = LeftChangeDefaultValue;
            WatchAssistRangeVolumeBalanceModel.RightChangeValue = RightChangeDefaultValue;
            WatchAssistRiseQuicklyModel.LeftChangeValue = WatchAssistAllParameterModel.FuturesFallRiseLeftDefaultVal;
            // The right bound starts one above the model's own RightLimit, so if RightLimit were 5
            // the value would be 6.
            WatchAssistRiseQuicklyModel.RightChangeValue = WatchAssistRiseQuicklyModel.RightLimit + 1;
            WatchAssistFallQuicklyModel.LeftChangeValue = WatchAssistAllParameterModel.FuturesFallRiseLeftDefaultVal;
            WatchAssistFallQuicklyModel.RightChangeValue = WatchAssistFallQuicklyModel.RightLimit + 1;
            // Both top volume slump models select the percent option and get both the hand and the
            // percent decrease defaults.
            WatchAssistTopRiseVolumeSlumpModel.PercentRadio = true;
            WatchAssistTopRiseVolumeSlumpModel.RestingOrderHandDecrease = RestingOrderHandDecreaseDefaultVal;
            WatchAssistTopRiseVolumeSlumpModel.RestingOrderPercentDecrease = RestingOrderPercentDecreaseDefaultVal;
            WatchAssistTopFallVolumeSlumpModel.PercentRadio = true;
            WatchAssistTopFallVolumeSlumpModel.RestingOrderHandDecrease = RestingOrderHandDecreaseDefaultVal;
            WatchAssistTopFallVolumeSlumpModel.RestingOrderPercentDecrease = RestingOrderPercentDecreaseDefaultVal;
            // The four rise, fall and fast models share one change percent.
            WatchAssistRiseThanModel.ChangePercent = OtherParaChangePercent;
            WatchAssistFallThanModel.ChangePercent = OtherParaChangePercent;
            WatchAssistFastRiseModel.ChangePercent = OtherParaChangePercent;
            WatchAssistFastFallModel.ChangePercent = OtherParaChangePercent;
        }
    }
}
