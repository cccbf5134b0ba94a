/*
 * Shared helper that the builtin conditions use to read one numeric quote field when building a
 * default threshold, with the fallback and minimum strings they return.
 */
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Core;
using Weldalio.Core.Extension;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin;

/// <summary>条件默认值的取数辅助:取不到或无效时用 "0.00"。</summary>
internal static class LocalDefaults
{
    public const string Fallback = "0.00";
    public const string Min = "1.00";

    public static bool TryRead(QuoteSnapshot? snapshot, Field field, out double value)
    {
        value = double.NaN;
        // Returns false, with value left as NaN, for a null snapshot, an absent field or a value
        // that IsBad rejects.
        if (snapshot == null || !snapshot.TryGet(field, out object? raw) || raw.IsBad()) return false;
        value = raw.ValueAsDouble();
        // A value that converts to NaN also counts as a failed read.
        return !double.IsNaN(value);
    }
}
