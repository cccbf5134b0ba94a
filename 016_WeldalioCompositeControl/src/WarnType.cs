using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 预警类型
    /// </summary>
    public enum WarnType
    {
        /// <summary>
        /// 价格上涨
        /// </summary>
        GJSZ,

        /// <summary>
        /// 价格下跌
        /// </summary>
        GJXD,

        /// <summary>
        /// 日涨幅
        /// </summary>
        RZF,

        /// <summary>
        /// 日跌幅
        /// </summary>
        RDF,

        /// <summary>
        /// 5分钟涨幅
        /// </summary>
        KSZF,

        /// <summary>
        /// 5分钟跌幅
        /// </summary>
        KSDF,

        /// <summary>
        /// 最新公告提醒
        /// </summary>
        ZXGG,

        /// <summary>
        /// 报警设置为空
        /// </summary>
        ErrorNull,

        /// <summary>
        /// 交易结束预警
        /// </summary>
        JHJJYJ,

        /// <summary>
        /// 价格上涨设置非法
        /// </summary>
        GJSZErrorfalse,

        /// <summary>
        /// 价格下跌设置非法
        /// </summary>
        GJXDErrorfalse,

        /// <summary>
        /// 日涨幅设置非法
        /// </summary>
        RZFErrorfalse,

        /// <summary>
        /// 日跌幅设置非法
        /// </summary>
        RDFErrorfalse,

        /// <summary>
        /// 分钟涨幅设置非法
        /// </summary>
        KSErrorfalse,
        
        /// <summary>
        /// 日涨跌阈值为0
        /// </summary>
        ZeroError,

        /// <summary>
        /// 非正常
        /// </summary>
        UnNormal,
    }

    /// <summary>
    /// 预警模式
    /// </summary>
    public enum WarnMode
    {
        /// <summary>
        /// 消息提示
        /// </summary>
        MessageTip,

        /// <summary>
        /// 语音播报
        /// </summary>
        Voice,

        /// <summary>
        /// 语音拨号
        /// </summary>
        Phone,

        /// <summary>
        /// 消息提示 语音播报
        /// </summary>
        Always,

        //非正常
        UnNormal,
    }

    /// <summary>
    /// 预警状态
    /// </summary>
    public enum WarnStatus
    {
        /// <summary>
        /// 开启
        /// </summary>
        Open,

        /// <summary>
        /// 关闭
        /// </summary>
        Close,
    }
}
