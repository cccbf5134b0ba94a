/*
 * Works out the bell's display phase from the rules and messages. With no valid security it covers
 * everything; otherwise it looks only at that security. The priority is unread messages
 * (Flashing), then any enabled rule (Enabled), then Disabled. In single-security view the result
 * is None when that security has no rules at all. The list view never returns None, so it shows
 * Disabled even with zero rules.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Engine;

/// <summary>铃码推导——按"当前显示的那只票"算；未指定股票时按全部规则与消息算。</summary>
public static class BellStateCalculator
{
    /// <param name="rules">全部规则（本地 + 已合并的远端）。</param>
    /// <param name="messages">本地与远端的全部消息。</param>
    /// <param name="security">当前显示的股票。空或无效表示列表视图（预警股票池）。</param>
    public static BellState Compute(
        IEnumerable<WarnRule> rules,
        IEnumerable<WarnMessageItem> messages,
        Security security)
    {
        // A null or bad security selects the list view over the whole warn pool.
        bool allView = Weldalio.Core.Security.IsNullOrBad(security);

        // Security equality here uses the == operator of the Security type.
        bool hasUnread = allView
            ? messages.Any(m => !m.IsRead)
            : messages.Any(m => !m.IsRead && m.Security == security);

        bool hasArmed = allView
            ? rules.Any(r => r.Enabled)
            : rules.Any(r => r.Enabled && r.Security == security);

        if (allView)
        {
            if (hasUnread) return new BellState(BellPhase.Flashing, security);
            return new BellState(hasArmed ? BellPhase.Enabled : BellPhase.Disabled, security);
        }

        // 单股视图：这只票没有任何规则时铃熄灭。
        if (hasUnread) return new BellState(BellPhase.Flashing, security);
        if (hasArmed)  return new BellState(BellPhase.Enabled, security);
        // For example, a security with two rules, both disabled and no unread messages, gives
        // Disabled. A security with no rules gives None.
        return new BellState(rules.Any(r => r.Security == security) ? BellPhase.Disabled : BellPhase.None, security);
    }
}
