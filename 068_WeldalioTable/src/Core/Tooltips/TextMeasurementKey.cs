/*
 * A value key that pairs a text with its font settings, plus a plain statistics holder. Two keys
 * are equal when their text, family name, size, weight, style and stretch all match, and equal
 * keys give equal hashes, so the key works in hashed collections.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.Core.Tooltips;

/// <summary>
/// 文本测量缓存键
/// </summary>
internal struct TextMeasurementKey : IEquatable<TextMeasurementKey>
{
    public TextMeasurementKey(
        string text,
        FontFamily fontFamily,
        double fontSize,
        FontWeight fontWeight,
        FontStyle fontStyle,
        FontStretch fontStretch)
    {
        // A null text is stored as the empty string, so null and "" give the same key.
        Text = text ?? string.Empty;
        // Only the family's Source string is kept, so two FontFamily objects with the same source
        // make equal keys. A null fontFamily throws here.
        FontFamilyName = fontFamily.Source;
        FontSize = fontSize;
        FontWeight = fontWeight;
        FontStyle = fontStyle;
        FontStretch = fontStretch;
    }

    public string Text { get; }
    public string FontFamilyName { get; }
    public double FontSize { get; }
    public FontWeight FontWeight { get; }
    public FontStyle FontStyle { get; }
    public FontStretch FontStretch { get; }

    public bool Equals(TextMeasurementKey other)
    {
        // FontSize.Equals treats NaN as equal to NaN, unlike ==, so a NaN size still matches
        // itself.
        return Text == other.Text &&
               FontFamilyName == other.FontFamilyName &&
               FontSize.Equals(other.FontSize) &&
               FontWeight.Equals(other.FontWeight) &&
               FontStyle.Equals(other.FontStyle) &&
               FontStretch.Equals(other.FontStretch);
    }

    public override bool Equals(object? obj)
    {
        return obj is TextMeasurementKey other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Hashes the same six values that Equals compares, which keeps equal keys in the same
        // bucket.
        return HashCode.Combine(Text, FontFamilyName, FontSize, FontWeight, FontStyle, FontStretch);
    }
}

/// <summary>
/// 文本测量统计信息
/// </summary>
public class TextMeasurementStatistics
{
    /// <summary>
    /// 缓存项数量
    /// </summary>
    public int CachedItemCount { get; set; }

    /// <summary>
    /// 最大缓存大小
    /// </summary>
    public int MaxCacheSize { get; set; }

    /// <summary>
    /// 缓存命中率
    /// </summary>
    public double CacheHitRate { get; set; }
}
