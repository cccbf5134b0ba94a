using System;
using Weldalio.Core;

namespace Weldalio.CompositeControl.WatchAssist;

/// <summary>
/// One raw alert record before quote fields are merged in for display.
/// </summary>
public class WatchAssistItemDataModel
{
    /// <summary>
    /// 时间戳
    /// </summary>
    public long Timestamp { get; set; }
    /// <summary>
    /// 变动时间
    /// </summary>
    public DateTime Time { get; set; }
    /// <summary>
    /// 证券名称
    /// </summary>
    public virtual string Name { get; set; }
    /// <summary>
    /// 全码
    /// </summary>
    public string FullCode { get; set; }

    /// <summary>
    /// Defaults to the bad-security marker instead of null, so lookups by Security never see null.
    /// </summary>
    public Security Security { get; set; } = Security.BadSecurity;

    /// <summary>
    /// 异动种类
    /// </summary>
    public WatchAssistKey UnusualName { get; set; } = WatchAssistKey.BigBuy;
    /// <summary>
    /// 异动颜色
    /// </summary>
    public int UnusualColor { get; set; }
    /// <summary>
    /// 成交笔数
    /// </summary>
    public double TransactionCount { get; set; }
    /// <summary>
    /// 成交金额
    /// </summary>
    public double TransactionAmount { get; set; }
    /// <summary>
    /// 成交量
    /// </summary>
    public double OpenVol { get; set; }

    /// <summary>
    /// 延迟时间（大单监控）
    /// </summary>
    public string DelayedTime { get; set; }
}
