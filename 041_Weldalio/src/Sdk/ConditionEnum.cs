namespace Weldalio.Sdk;

public enum CompareType
{
    /// <summary>
    /// 等于
    /// </summary>
	Equal = 0,
    /// <summary>
    /// 大于等于
    /// </summary>
	FirstBiggerEqual = 1,
    /// <summary>
    /// 小于等于
    /// </summary>
	FirstSmallerEqual = 2
}


/// <summary>
/// The numbers are the ids, so keep the existing values unchanged.
/// </summary>
public enum FuncSdkAppId
{
    IdTyb = 0,
    IdIos = 1,
    IdAndroid = 2,
    IdQhIos = 3,
    IdQhAndroid = 4,
    IdQhPc = 5,
    IdQhFrontedEditor = 6
};


/// <summary>
/// Only the first member is numbered, so GetMarketCloseTime = 2 and GetIsInTradeTime = 15.
/// Inserting a member shifts every later id, so add new ones at the end.
/// </summary>
public enum FuncSdkGetMarketInfoMethodId
{
    GetMarketOpenTime = 1,
    GetMarketCloseTime,
    GetMarketTimeZone,
    GetMarketCurrentTime,
    IsUseDaylightTime,
    GetMinuteFromOpen,
    GetSecondFromOpenDate,
    GetMarketCodeDecimal,
    GetToday,
    GetMarketTimeOffset,
    GetMarketTradeDay,
    GetTimeIndex,
    GetIndexTime,
    GetCodeVolumeUnit,
    GetIsInTradeTime
};


/// <summary>
/// Numbered implicitly from 1, so GetTradeDayResp = 18. Add new members at the end.
/// </summary>
public enum FuncSdkGetExtraInfoMethodId
{
    GetBlockNameByUid = 1,
    IsStockCodeInBlock,
    ReadRelaBlock,
    GetAssociateCode,
    GetStockName,
    GetPeriodName,
    GetBrokerInfo,
    GetStockCode,
    GetCodeList,
    GetZxData,
    GetCloudMaxCalcCount,
    GetFuQuanOption,
    IsSupportNewFuQuan,
    FuncNeedFixScope,
    QueryTqFlag,
    GetAssocIndex,
    GetFuturesExtraInfo,
    GetTradeDayResp
};

/**
* 指标管理的来源
*/
public enum IndicatorManagerFromType
{
    QuotationPage = 0, ///< "行情页调用"}
    IndicatorSelectorPopoup = 1, ///< "指标选择器弹窗"}
    IndicatorNoticePage = 2, ///< "指标消息中心页"}
    IndicatorSquarePage = 3, ///< "附图区指标广场页"}
    // Named by the indicator window's openers (016 IndicatorWindowManager, MyLanguageEditor,
    // the web dispatcher).
    MainChart = 4,
    DeputyChart = 5,
    Option = 6,
    ShowThirdPartyCustomIndicator = 7,
    NormalEditor = 8,
    WarningEditor = 9,
};

/**
* @brief 层序相关
*/
public enum IndicatorZIndex
{
    Background = 0, ///< 背景类
    BarShape = 1, ///< BarShape层
    Polyline = 2, ///< Polyline层
    TextShape = 3, ///< TextShape层
};

/**
* @brief 红圈小窗--上图K线左下角标签数据个数展示类型
*/
public enum LeftItemTabDisplayType
{
    VolumeAndCommunity = 0, ///< 红圈小窗--左下角标签展示[量仓,舆情]3属性
    BasisAndVolumeAndCommunity = 1, ///< 红圈小窗--左下角标签展示[基差,量仓,舆情]4属性
    None = 2, ///<<红圈小窗--左下角[基差,量仓,舆情]3属性全部不展示
};



public enum WaveRulerLineState
{
    Start = 0, ///< 外部先绘制了第一个点
    Middle = 1, ///< 外部绘制先绘制了第二个点
    End = 2, ///< 外部绘制完毕
};

/// <summary>
/// There is no member for 0, so the default value is not a named module.
/// </summary>
public enum OptCalcModule
{
    Bs = 1,
    Binomial = 2,
    // The names the option calculator and sensitivity chart give the two models: the Black-Scholes
    // model for other underlyings, the (Cox-Ross-Rubinstein) binomial tree for futures and spot,
    // whose option data carries the tree's Step.
    BS = Bs,
    Main = Bs,
    C = Binomial,
    RealTime = Binomial,
}

/// <summary>
/// There is no member for 0, so a default OptionData has an OptType that is neither Buy nor Sell.
/// </summary>
public enum OptDirType
{
    Buy = 1,
    Sell = 2,
    // A call is the option to buy, a put the option to sell: the names the option charts give them.
    Call = Buy,
    Put = Sell,
};

public enum OptCalcField
{
    TheoryPrice = 1,
    ImpliedVolatility = 2,
	Delta = 3,
	Gamma = 4,
	Vega = 5,
	Theta = 6,
    Rho = 7,
    Rlvra = 8,
    // The error-code slot, which OptionSenseFieldCalc reads as no value.
    OCF_ERROR_CODE = 9
};

public enum OptCalcErrorCode
{
    Ok = 0,
    RequestParamError = 1,
    AlgorithmError = 2,
    FieldError = 3,
    HisVolatilityError = 4,
    VolatilityError = 5,
    NumericalError = 6,
    ConvergenceError = 7,
    DataInsufficientError = 8,
    InvalidVolatilityError = 9,
};

// 性能优化：使用连续内存块提高Marshal效率
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
public struct OptionData
{
    public OptDirType OptType;
    public int Step;
    public double RiskFreeRate;
    public double TgtPrice;
    public double ExePrice;
    public double ExpireDay;
    public double OptPrice;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool HasVolatility;
    public double Volatility;
}

// 性能优化：使用连续内存块提高Marshal效率
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
public struct SensitiveParameter
{
    public double TheoryPrice;
    public double ImpliedVolatility;
    public double Delta;
    public double Gamma;
    public double Vega;
    public double Theta;
    public double Rho;
    public double RealRatio;
}
