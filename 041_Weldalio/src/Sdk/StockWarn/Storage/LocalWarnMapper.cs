/*
 * Converts warn rules and triggered-message records both ways between the runtime model and the
 * flat storage DTOs. ToJsonData and ToRule are a pair for rules, and ToResultData and ToMessage
 * are a pair for hit messages. A stored rule keeps only its first condition, so any further
 * conditions are lost on a round trip. The injected text service is consulted only when a rule has
 * no stored comment.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.Storage.Dto;

namespace Weldalio.Sdk.StockWarn.Storage;

/// <summary>
/// Maps between the flat on-disk records and the runtime warn model: the local source tag
/// on rule ids, the Mode string ↔ trigger mode / enabled split, and Comment localization.
/// </summary>
public sealed class LocalWarnMapper
{
    /// <summary>
    /// Used only to generate a fallback comment from the first condition's key and value.
    /// </summary>
    private readonly IWarnText _text;

    public LocalWarnMapper(IWarnText text)
    {
        _text = text;
    }

    public JsonData ToJsonData(WarnRule rule)
    {
        // Only the first condition is persisted. A rule with no conditions is written with empty
        // key and value instead of failing.
        var first = rule.Conditions.FirstOrDefault() ?? new WarnRuleCondition(string.Empty, string.Empty, null);
        var meta = rule.LocalMeta ?? new LocalRuleMeta();
        // A stored comment wins; otherwise one is generated, so a rule that came from ToRule keeps
        // the comment it was loaded with.
        var comment = !string.IsNullOrEmpty(meta.Comment)
            ? meta.Comment
            : _text.Comment(first.Key, first.Value);
        return new JsonData
        {
            AppName = meta.AppName,
            BuildTime = meta.BuildTime,
            LastTime = meta.LastTime,
            MobileId = meta.MobileId,
            OPER = meta.Oper,
            PcId = rule.Id.Value,
            PlatForm = meta.Platform,
            DataInfo = new DataInfo
            {
                StockCode = rule.Security.Code.ToString(),
                StockName = rule.SecurityName,
                Templates = first.Key,
                Value = first.Value,
                Type = meta.Type,
                UserId = meta.UserId,
                Comment = comment,
                Mode = ModeCodec.ToString(rule.TriggerMode, rule.Enabled),
            },
        };
    }

    /// <summary>
    /// The caller resolves the security. The rebuilt rule always has exactly one condition, and its
    /// id is tagged WarnSource.Local around the stored PcId, which ToJsonData writes back from
    /// rule.Id.Value.
    /// </summary>
    public WarnRule ToRule(JsonData jd, Security resolved)
    {
        // Mode packs the trigger mode and the enabled flag into one string, and ModeCodec.Parse
        // splits it back into the pair that ToJsonData joined.
        var (mode, enabled) = ModeCodec.Parse(jd.DataInfo.Mode);
        return new WarnRule
        {
            Id = new WarnRuleId(WarnSource.Local, jd.PcId),
            Security = resolved,
            SecurityName = jd.DataInfo.StockName,
            Enabled = enabled,
            TriggerMode = mode,
            Conditions = new List<WarnRuleCondition>
            {
                new WarnRuleCondition(jd.DataInfo.Templates, jd.DataInfo.Value, null),
            },
            LocalMeta = new LocalRuleMeta
            {
                AppName = jd.AppName,
                BuildTime = jd.BuildTime,
                LastTime = jd.LastTime,
                MobileId = jd.MobileId,
                Oper = jd.OPER,
                PcId = jd.PcId,
                Platform = jd.PlatForm,
                Type = jd.DataInfo.Type,
                UserId = jd.DataInfo.UserId,
                Comment = jd.DataInfo.Comment,
                Mode = jd.DataInfo.Mode,
            },
        };
    }

    /// <summary>
    /// The name field joins code and name with a space; for example, code "ABC" and name "Foo" give
    /// "ABC Foo".
    /// </summary>
    public ResultJsonData ToResultData(WarnMessageItem m)
    {
        return new ResultJsonData
        {
            ReusltName = m.Code + " " + m.Name,
            ResultType = m.ResultType,
            Comment = m.TouchText,
            ResultValue = m.ResultValue,
            StrTime = m.TouchTime,
            StockName = m.Name,
            Stockmarket = m.MarketCode,
            StockCode = m.Code,
        };
    }

    /// <summary>
    /// The security is re-resolved from market and code. Messages read back are always marked local
    /// and unread, because none of the stored fields is mapped onto either flag.
    /// </summary>
    public WarnMessageItem ToMessage(ResultJsonData d, ISecurityLookup resolver)
    {
        return new WarnMessageItem
        {
            Security = resolver.FromMarketCode(d.Stockmarket, d.StockCode),
            MarketCode = d.Stockmarket,
            Code = d.StockCode,
            Name = d.StockName,
            TouchTime = d.StrTime,
            TouchText = d.Comment,
            ResultValue = d.ResultValue,
            ResultType = d.ResultType,
            IsRemote = false,
            IsRead = false,
        };
    }
}
