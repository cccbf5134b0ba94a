/*
 * Builds the option variant of the watch-assist parameter set; its constructor overrides only the
 * big buy/sell and quick rise/fall sub-models, so all others keep the base class values.
 */
namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 期权盯盘助手参数模型
    /// </summary>
    public class OptionWatchAssistAllParameterModel : WatchAssistAllParameterModel
    {
        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public OptionWatchAssistAllParameterModel()
        {
            // Big buy and sell use the option hand and multiple defaults with the multiple option
            // selected.
            WatchAssistBigBuyModel.HandVolumn = OptionBigBuySellDefaultHand;
            WatchAssistBigBuyModel.MultipleVolumn = OptionBigBuySellDefaultMultiple;
            WatchAssistBigBuyModel.MultipleRadio = true;

            WatchAssistBigSellModel.HandVolumn = OptionBigBuySellDefaultHand;
            WatchAssistBigSellModel.MultipleVolumn = OptionBigBuySellDefaultMultiple;
            WatchAssistBigSellModel.MultipleRadio = true;

            WatchAssistRiseQuicklyModel.LeftChangeValue = WatchAssistAllParameterModel.OptionFallRiseLeftDefaultVal;
            // As in the futures model, the right bound starts one above RightLimit.
            WatchAssistRiseQuicklyModel.RightChangeValue = WatchAssistRiseQuicklyModel.RightLimit + 1;
            WatchAssistFallQuicklyModel.LeftChangeValue = WatchAssistAllParameterModel.OptionFallRiseLeftDefaultVal;
            WatchAssistFallQuicklyModel.RightChangeValue = WatchAssistFallQuicklyModel.RightLimit + 1;
        }
    }
}
