using System.ComponentModel;

namespace Weldalio.Common
{
    /// <summary>
    /// 竞品类型枚举
    /// </summary>
    public enum CompetitorType
    {
        /// <summary>未发现</summary>
        None = -1,

        /// <summary>文化财经6</summary>
        [Description("文化财经6")]
        WenHua6 = 0,

        /// <summary>文化财经7</summary>
        [Description("文化财经7")]
        WenHua7 = 1,

        /// <summary>文化财经8</summary>
        [Description("文化财经8")]
        WenHua8 = 7,

        /// <summary>文化财经9</summary>
        [Description("文化财经9")]
        WenHua9 = 8,

        /// <summary>博易云</summary>
        [Description("博易云")]
        BoYi = 2,

        /// <summary>博弈大师</summary>
        [Description("博弈大师")]
        BoYiDaShi = 9,

        /// <summary>东方财富</summary>
        [Description("东方财富")]
        EastMoney = 3,

        /// <summary>极星8.5</summary>
        [Description("极星8.5")]
        JiRentetia8_5 = 10,

        /// <summary>极星9.3</summary>
        [Description("极星9.3")]
        JiRentetia9_3 = 11,

        /// <summary>极星9.5</summary>
        [Description("极星9.5")]
        JiRentetia9_5 = 12,

        /// <summary>极智量化</summary>
        [Description("极智量化")]
        JiZhiLiangHua = 13,

        /// <summary>快期</summary>
        [Description("快期")]
        KuaiQi = 4,

        /// <summary>快期2</summary>
        [Description("快期2")]
        KuaiQi2 = 14,

        /// <summary>快期3</summary>
        [Description("快期3")]
        KuaiQi3 = 15,

        /// <summary>快期pro</summary>
        [Description("快期pro")]
        KuaiQiPro = 16,

        /// <summary>天勤量化</summary>
        [Description("天勤量化")]
        TianQinLiangHua = 17,

        /// <summary>远航版</summary>
        [Description("远航版")]
        WeldalioB2C = 5,

        /// <summary>同花顺统一版</summary>
        [Description("同花顺统一版")]
        Jalsavan = 6,

        /// <summary>咏春Pro</summary>
        [Description("咏春Pro")]
        YongChun = 18,

        /// <summary>咏春大师2</summary>
        [Description("咏春大师2")]
        YongChunDaShi2 = 19
    }
}
