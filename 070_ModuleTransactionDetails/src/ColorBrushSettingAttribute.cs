using System;

namespace Module.TransactionDetails
{
    /// <summary>
    /// Names, on a control, the theme brushes it sets by hand and the resource key each one is read
    /// from (QuickBrushes names paired by position with "Brush.*" keys), as NewBigTradeAnlysis3 declares.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ColorBrushSettingAttribute : Attribute
    {
        public ColorBrushSettingAttribute(string[] brush_names, string[] resource_keys)
        {
            if (brush_names == null || resource_keys == null || brush_names.Length != resource_keys.Length)
                throw new ArgumentException("each brush name needs its resource key");
            BrushNames = brush_names;
            ResourceKeys = resource_keys;
        }

        public string[] BrushNames { get; }

        public string[] ResourceKeys { get; }
    }
}
