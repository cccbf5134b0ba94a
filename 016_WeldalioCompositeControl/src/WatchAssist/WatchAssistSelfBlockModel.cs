using System.Collections.Generic;

namespace Weldalio.CompositeControl.WatchAssist;

/// <summary>
/// 板块集合模型
/// </summary>
public class WatchAssistSelfBlockModel
{
    /// <summary>
    /// 板块（自定义板块）Id集合
    /// </summary>
    public List<int> BlockIds { get; set; } = new();
}
