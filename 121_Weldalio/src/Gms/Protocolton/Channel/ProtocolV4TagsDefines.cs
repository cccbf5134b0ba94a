/*
 * Names the tags for V4 push channels. PrePersionalize compares incoming tags against Personalize
 * to register its push handlers, and because the values are plain strings, that comparison is
 * ordinal and case-sensitive.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Gms.Protocol.Biz;
using ChannelOption = Weldalio.Core.Options.ChannelOption;

namespace Weldalio.Gms.Protocolton.Channel;

// used to push data's handle,  tag is const; point method
public static class ProtocolV4TagsDefines
{
    public static readonly string Personalize = "Personalize";
    public static readonly string HqBase      = "HqBase";
    public static readonly string HqSubscribe = "HqSub";
    public static readonly string HqExt       = "HqExt";
    public static readonly string StockWatch  = "StockWatch";
}
