/*
 * Names the block bar's commands under the command key "BlockCommand". Each member is tagged with
 * an integer argument equal to its declared position, so the attribute value and the enum's own
 * implicit value agree from 0 through 26.
 */
using Weldalio.Core;

namespace Product.Voyager
{
    [AttCommand("BlockCommand")]
    public enum BlockBarCommand
    {
        [AttIntArg(0)]
        Default,

        [AttIntArg(1)]
        BlockChanged,

        [AttIntArg(2)]
        ImportantIndex,

        // ReSharper disable once InconsistentNaming
        [AttIntArg(3)]
        ChinaStock,    

        // ReSharper disable once InconsistentNaming
        [AttIntArg(4)]
        ChinaStock_B,   

        [AttIntArg(5)]
        HotBlock,

        [AttIntArg(6)]
        ChinaAndHk,

        // ReSharper disable once InconsistentNaming
        [AttIntArg(7)]
        JALSAVANFund,

        [AttIntArg(8)]
        IndexFuture,

        [AttIntArg(9)]
        ShanghaiGold,

        [AttIntArg(10)]
        IndexFutureLink,

        [AttIntArg(11)]
        IndexStock,

        [AttIntArg(12)]
        RegionSrock,

        [AttIntArg(13)] 
        IdeaStock,

        [AttIntArg(14)] 
        IndustryStock,

        [AttIntArg(15)]
        HKInfo,

        [AttIntArg(16)]
        HKChinaCompare,   //港股与内地的比较

        [AttIntArg(17)]
        JCHL,                 //金纯黄金
        
        [AttIntArg(18)]
        FXHL,                 //富坐黄金

        [AttIntArg(19)]
        ZLHY,                 //主力合约

        [AttIntArg(20)]
        QHZH,                 //期货组合

        [AttIntArg(21)]
        QQZS,                 //全球指数

        /// <summary>
        /// RightButtonClick sits among the market selections at 22. Inserting a member above it
        /// would shift every later implicit value away from its attribute argument unless both are
        /// renumbered.
        /// </summary>
        [AttIntArg(22)]
        RightButtonClick,

        [AttIntArg(23)]
        SecurityNameLocation, //根据股票名称定位
        
        [AttIntArg(24)]
        JWJYS,                 //境外交易所

        [AttIntArg(25)]
        UsaHome,                 //美股横条页面。
        
        /// <summary>
        /// This is the last member, at 26. A member appended after it keeps the two values aligned
        /// only if it is tagged 27.
        /// </summary>
        [AttIntArg(26)]
        NewShare                  //新股行情
    }
}
