/*
 * Identifies a kind of security link by source market, source tag and target tag, and serves as
 * the outer key of StockLinkData.AllLinksDictionary. Equality compares all three parts, while the
 * hash uses only the two tags.
 */
using System;
using Weldalio.Core.Protocols;
using Weldalio.Core;

namespace Weldalio.Core
{
  /// <summary>
  /// API中使用
  /// </summary>
  public class StockLinkType : IEquatable<StockLinkType>
  {
    public StockLinkType(Market sourceMarket, string sourceType, string targetType)
    {
      SourceMarket = sourceMarket;
      SourceTag = sourceType;
      TargetTag = targetType;
    }
    public Market SourceMarket { get; internal set; }
    public string SourceTag { get; internal set; }
    public string TargetTag { get; internal set; }
    public override int GetHashCode()
    {
      // The hash ignores SourceMarket, so links that differ only by market collide but still
      // compare unequal; equal objects always share a hash because equality requires equal tags.
      return SourceTag.GetHashCode() ^ TargetTag.GetHashCode();
    }
    public override bool Equals(object obj)
    {
      if (obj is StockLinkType another)
      {
        return Equals(another);
      }
      return false;
    }
    public bool Equals(StockLinkType other)
    {
      return SourceMarket.Equals(other.SourceMarket) && SourceTag.Equals(other.SourceTag) && TargetTag.Equals(other.TargetTag);
    }
  }
}
