namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 显示的模块命令
    /// </summary>
    public enum BlockBarCommand
    {
        /// <summary>
        /// 未知
        /// </summary>
        Default,
        /// <summary>
        /// 大盘异动
        /// </summary>
        BlockChanged,
        /// <summary>
        /// 重要大盘指数
        /// </summary>
        ImportantIndex,
        /// <summary>
        /// 沪深A股
        /// </summary> 
        ChinaStock,
        /// <summary>
        /// 沪深B股
        /// </summary>
        ChinaStock_B,
        /// <summary>
        /// 港股通
        /// </summary>
        HotBlock,
        /// <summary>
        /// 沪深港通
        /// </summary>
        ChinaAndHk,
        /// <summary>
        /// 创新型企业
        /// </summary>
        CDR,
        /// <summary>
        /// 基金
        /// </summary>
        JALSAVANFund,
        /// <summary>
        /// 股指期货
        /// </summary>
        IndexFuture,
        /// <summary>
        /// 上海黄金
        /// </summary>
        ShanghaiGold,
        /// <summary>
        /// 股指期货详情子模块
        /// </summary>
        IndexFutureLink,
        /// <summary>
        /// 股票
        /// </summary>
        IndexStock,
        /// <summary>
        /// 阶梯关注板块
        /// </summary>
        RegionSrock,
        /// <summary>
        /// 题材关注模块
        /// </summary>
        IdeaStock,
        /// <summary>
        /// 行业关注模块
        /// </summary>
        IndustryStock,
        /// <summary>
        /// 外盘资讯
        /// </summary>
        HKInfo,
        /// <summary>
        /// 外盘指数
        /// </summary>
        HKChinaCompare,
        /// <summary>
        /// 外盘汇率
        /// </summary>
        JCHL,
        /// <summary>
        /// 外盘汇率详情
        /// </summary>
        FXHL,
        /// <summary>
        /// 商品行情详情
        /// </summary>
        ZLHY,
        /// <summary>
        /// 期货详情
        /// </summary>
        QHZH,
        /// <summary>
        /// 期权详情
        /// </summary>
        QQYM,
        /// <summary>
        /// 期权F10
        /// </summary>
        QQZS,
        /// <summary>
        /// 右键点击
        /// </summary>
        RightButtonClick,
        /// <summary>
        /// 名称位置
        /// </summary>
        SecurityNameLocation,
        /// <summary>
        /// 本地自选
        /// </summary>
        LocalSecrity,
        /// <summary>
        /// 交易所页面
        /// </summary>
        JWJYS,
        /// <summary>
        /// 美股首页
        /// </summary>
        UsaHome,
        /// <summary>
        /// 外盘首页新股
        /// </summary>
        NewShare,
        /// <summary>
        /// 英股首页
        /// </summary>
        UKALL,
        /// <summary>
        /// 英股首页大盘模块
        /// </summary>
        UKWellKnow,
        /// <summary>
        /// 新三板首页新股
        /// </summary>
        NewThreeZH,
        /// <summary>
        /// 新三板首页新股竞价转让
        /// </summary>
        BiddingTransfer,
        /// <summary>
        /// 新三板首页新股做市层
        /// </summary>
        MarketMakingLayer,
        /// <summary>
        /// 科创版首页
        /// </summary>
        KeChuangBanHome,
        /// <summary>
        /// 横盛全金
        /// </summary>
        HSQJ,
        /// <summary>
        /// 场外期货
        /// </summary>
        QHYP,
        /// <summary>
        /// 场外期货综合
        /// </summary>
        ZLHYYP,
        /// <summary>
        /// 场外期货详情
        /// </summary>
        QHYPZL,
        /// <summary>
        /// 套利
        /// </summary>
        Arbitrage,
        // The commands the B2B shell's pages (076 FuturesPage, HkPage) give their buttons.
        Link,
        Open,
        ChangeLocalSecurities,
        Weldalio_bh,
        // The command 089's HotBlockMTPlugin gives its block buttons.
        ChangeBlock,
        // The commands the new three board and bonds pages (076) give their block buttons.
        Set,
        SwitchBlock,
        // The commands 089's all-A-shares plug-in gives its plate, bond, fund and option buttons.
        PlateChanged,
        BondChanged,
        FundationsChanged,
        MarketChanged,
        // The moves and the radio change of a third bar that 076's favourites page takes the block of.
        UP,
        DOWN,
        SHIFT_LEFT,
        SHIFT_RIGHT,
        RADIO_CHANGED,
    }
}
