using System;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// The display styles of a quote table, as flags (the view tests a style with
    /// <c>IsExistStyle</c>): Normal is the plain table, TShapeQuotationReverse the mirrored T-shaped
    /// quotation (its horizontal scroll bar runs mirrored).
    /// </summary>
    [Flags]
    public enum WeldalioTableDisplayStyle
    {
        Normal = 0,
        TShapeQuotationReverse = 1,
    }
}
