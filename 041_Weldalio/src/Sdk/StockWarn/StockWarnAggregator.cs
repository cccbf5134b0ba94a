/*
 * Plain data carriers for the stock-warning feature: per-security groups of rules and of messages,
 * event payloads that give subscribers a finished snapshot together with its counts, a payload for
 * one new hit, and a request to open the warning window at a chosen security and tab. The group
 * types start with a bad-security marker, an empty name and an empty list, so a newly made group
 * has no null members. None of these types holds logic; producers fill them and consumers only
 * read them.
 */
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Model;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.StockWarn;

/// <summary>以证券(股票)维度聚合后的规则组：对外来自 <see cref="StockWarnRuleStore.GetSnapshot"/>。</summary>
public sealed class WarnRuleGroup
{
    /// <summary>证券</summary>
    public Security Security { get; set; } = Security.BadSecurity;

    /// <summary>展示名(取自第一条规则)</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>该证券下的全部规则</summary>
    public IReadOnlyList<WarnRule> Rules { get; set; } = new List<WarnRule>();
}

/// <summary>
/// 以证券(股票)维度聚合后的消息组：
/// 对外来自 <see cref="StockWarnMessageStore.GetSnapshot"/>，是已读持久化的载体。
/// </summary>
public sealed class WarnMessageGroup
{
    /// <summary>证券</summary>
    public Security Security { get; set; } = Security.BadSecurity;

    /// <summary>展示名(取自最新一条消息)</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// 该组最新消息的时间戳(毫秒)，<c>null</c> 表示尚无消息。
    /// </summary>
    public string? LatestTouchTime { get; set; }

    /// <summary>该证券下的全部消息(内部保持时间升序，视图可自行反转)</summary>
    public IReadOnlyList<WarnMessageItem> Messages { get; set; } = new List<WarnMessageItem>();
}

/// <summary>规则变化事件载荷：携带变更后的只读快照及已开/关统计，订阅方无需再读 Store。</summary>
public sealed class WarnRulesChangedEventArgs : EventArgs
{
    /// <summary>变更后的规则组快照(单次快照读保证组内容、置顶、统计计数自洽)</summary>
    public IReadOnlyList<WarnRuleGroup> Snapshot { get; set; }

    /// <summary>已开启的规则后缀数(EnabledFlag == 1)</summary>
    public int EnabledCount { get; set; }

    /// <summary>已关闭的规则后缀数(EnabledFlag != 1)</summary>
    public int DisabledCount { get; set; }
}

/// <summary>消息组变化事件载荷：携带变更后的只读快照及未读数、是否仅已读变化。</summary>
public sealed class WarnMessagesChangedEventArgs : EventArgs
{
    /// <summary>变更后的消息组快照(视图、弹窗、提醒集合共用，不会被消费端改写)</summary>
    public IReadOnlyList<WarnMessageGroup> Snapshot { get; set; }

    /// <summary>未读消息总数</summary>
    public int UnreadCount { get; set; }

    /// <summary>
    /// 本次变化是否仅为已读状态变化(<c>MarkAllRead</c>)。
    /// 视图据此跳过重排序造成的列表闪烁，且 MarkAllRead 不触发提醒弹窗。
    /// </summary>
    public bool ReadStatusOnly { get; set; }
}

/// <summary>新命中事件载荷(去重后)，订阅方：弹窗视图、播报层</summary>
public sealed class WarnTriggeredEventArgs : EventArgs
{
    /// <summary>本次命中的预警事件</summary>
    public WarnEvent Event { get; }

    /// <summary>
    /// Event has no setter and is set only here, so every handler of one raise sees the same hit
    /// and none can swap it for another.
    /// </summary>
    public WarnTriggeredEventArgs(WarnEvent e) => Event = e;
}

/// <summary>消息弹窗请求（证券、证券状态预警子页签、编辑规则）。双击消息组由弹窗内部处理，本类型仅用于显式开窗。</summary>
public sealed class WarnWindowRequest
{
    /// <summary>证券</summary>
    public Security Security { get; set; }

    /// <summary>打开时定位的子页签</summary>
    public WarnWindowTab Tab { get; set; }

    /// <summary>请求「编辑规则」打开时带入的目标规则（仅 Tab = State 生效，缺省则弹窗自行选取）</summary>
    public WarnRule? EditRule { get; set; }
}
