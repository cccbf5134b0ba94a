/*
 * String constants that label business categories in monitoring logs; each value is spelled the
 * same as its constant's name. Being const, the values are copied into any assembly that uses them
 * at compile time, so changing one needs those assemblies rebuilt.
 */
namespace Weldalio.Util;

public class APMBusinessType
{
    public const string FuturesWebRequestFailed = "FuturesWebRequestFailed";
    /// <summary>
    ///  区块时间过长
    /// </summary>
    public const string BlockDelay = "BlockDelay";
    /// <summary>
    ///  数据为空
    /// </summary>
    public const string KLineDelayEmpty = "KLineDelayEmpty";
    /// <summary>
    ///  数据为空
    /// </summary>
    public const string TrendDelayEmpty = "TrendDelayEmpty";
    /// <summary>
    ///  交易断链
    /// </summary>
    public const string TradeDisconnect = "TradeDisconnect";
    
    /// <summary>
    /// 保证金查询失败
    /// </summary>
    public const string MarginQueryingFailed = "MarginQueryingFailed";
    
    public const string APMExceptionQueueFull = "APMExceptionQueueFull";
    
    public const string LogsOutOfMaxSize = "LogsOutOfMaxSize";
}
