/*
 * Turns the colour notations used by indicator scripts into theme brush keys, then into WPF
 * brushes and pens. GetBrushKey is the single resolver. It first swaps a named colour from
 * TybSDKColorMap for its "TempBrushKey.#RRGGBB" text, then branches on the prefix.
 * GetTybSDKColorStr handles the "color_rgb:" decimal form, and the brush and pen helpers only wrap
 * GetBrushKey. Inputs that match no branch fall back to BrushKeys.C1.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Sdk.Controls;

namespace Weldalio.Sdk
{
    public sealed class IndicatorBrushConverter
    {
        /// <summary>
        /// GetBrushKey tests these prefixes in order: a raw hex colour, a theme key returned as is,
        /// and a temporary key whose text after the dot is parsed again. The last prefix marks the
        /// decimal form inside a temporary key.
        /// </summary>
        private static readonly string NumberSignSymbol = "#";
        private static readonly string BrushKeyPointSymbol = "Brush.";
        private static readonly string TempBrushKeyPointSymbol = "TempBrushKey.";
        private static readonly string Tyb_Rgl_color = "color_rgb:";

        /// <summary>
        /// Named colours are looked up without regard to case, and each maps to a temporary key
        /// wrapping a six-digit hex colour. So "ColorRed" resolves exactly like
        /// "TempBrushKey.#CC3030", and the grey and gray spellings give the same values.
        /// </summary>
        public static readonly Dictionary<string, string> TybSDKColorMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "colorred"       , "TempBrushKey.#CC3030" },
            { "colorlired"     , "TempBrushKey.#FF7575" },
            { "colorgreen"     , "TempBrushKey.#0C993F" },
            { "colorligreen"   , "TempBrushKey.#5BE58E" },
            { "colorblue"      , "TempBrushKey.#19A0FF" },
            { "colorliblue"    , "TempBrushKey.#75C6FF" },
            { "colormagenta"   , "TempBrushKey.#EF39B2" },
            { "coloryellow"    , "TempBrushKey.#FFD933" },
            { "colorgrey"      , "TempBrushKey.#434448" },
            { "colorligrey"    , "TempBrushKey.#B4B6B8" },
            { "colorgray"      , "TempBrushKey.#434448" },
            { "colorligray"    , "TempBrushKey.#B4B6B8" },
            { "colorblack"     , "TempBrushKey.#000000" },
            { "colorwhite"     , "TempBrushKey.#FFFFFF" },
            { "colorcyan"      , "TempBrushKey.#00C6D1" },
            { "colorbrown"     , "TempBrushKey.#A62A2A" },
            { "colorlicyan"    , "TempBrushKey.#008080" },
            { "colorlimagenta" , "TempBrushKey.#FF0080" }
        };

        /// <summary>
        /// Maps color_default_1 through color_default_36 to theme brush keys, ignoring case.
        /// Several names share one key, such as Brush.Gray0 for 18, 25 and 36.
        /// </summary>
        public static readonly Dictionary<string, string> TybReservedDefaultColorKey = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "color_default_1", "Brush.Cyan7" },
            { "color_default_2", "Brush.Green7" },
            { "color_default_3", "Brush.Orange7" },
            { "color_default_4", "Brush.Pink7" },
            { "color_default_5", "Brush.Blue7" },
            { "color_default_6", "Brush.Red10" },
            { "color_default_7", "Brush.Green4" },
            { "color_default_8", "Brush.Yellow8" },
            { "color_default_9", "Brush.Gold6" },
            { "color_default_10", "Brush.Purple7" },
            { "color_default_11", "Brush.Cyan3" },
            { "color_default_12", "Brush.Red4" },
            { "color_default_13", "Brush.Red6" },
            { "color_default_14", "Brush.Yellow9" },
            { "color_default_15", "Brush.Red3" },
            { "color_default_16", "Brush.Blue4" },
            { "color_default_17", "Brush.Blue6" },
            { "color_default_18", "Brush.Gray0" },
            { "color_default_19", "Brush.Green7" },
            { "color_default_20", "Brush.Yellow10" },
            { "color_default_21", "Brush.Cyan8" },
            { "color_default_22", "Brush.Pink8" },
            { "color_default_23", "Brush.Gray1" },
            { "color_default_24", "Brush.Cyan8" },
            { "color_default_25", "Brush.Gray0" },
            { "color_default_26", "Brush.Blue8" },
            { "color_default_27", "Brush.Gray7" },
            { "color_default_28", "Brush.Red6" },
            { "color_default_29", "Brush.DarkBlue5" },
            { "color_default_30", "Brush.Gray9" },
            { "color_default_31", "Brush.Pink8" },
            { "color_default_32", "Brush.Green7" },
            { "color_default_33", "Brush.Cyan7" },
            { "color_default_34", "Brush.Blue6" },
            { "color_default_35", "Brush.Orange7" },
            { "color_default_36", "Brush.Gray0" }
        };

        /// <summary>
        /// Accepts only '#' followed by exactly 6 or 8 hex digits of either case. "#CC3030" (length
        /// 7) and "#80CC3030" (length 9) pass, while "#CC303" and "#GG3030" fail.
        /// </summary>
        private static bool IsValidColorString(string colorStr)
        {
            if (string.IsNullOrEmpty(colorStr) || colorStr[0] != '#')
                return false;

            if (colorStr.Length != 7 && colorStr.Length != 9)
                return false;

            for (int i = 1; i < colorStr.Length; i++)
            {
                var c = colorStr[i];
                bool isHex = c >= '0' && c <= '9' || c >= 'A' && c <= 'F' || c >= 'a' && c <= 'f';
                if (!isHex)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Example: "colorred" becomes "TempBrushKey.#CC3030" through the map. That splits on '.'
        /// into two parts, and "#CC3030" is then validated and turned into a key by
        /// Theme.GetTempBrushKeyFromColorStr.
        /// </summary>
        public static string GetBrushKey(string brushKey)
        {
            if (string.IsNullOrEmpty(brushKey))
                return BrushKeys.C1;

            if (TybSDKColorMap.TryGetValue(brushKey, out var existValue))
                brushKey = existValue;

            if (brushKey.StartsWith(NumberSignSymbol))
            {
                if (IsValidColorString(brushKey))
                    return Theme.GetTempBrushKeyFromColorStr(brushKey);
                else return BrushKeys.C1;
            }
            else if (brushKey.StartsWith(BrushKeyPointSymbol))
            {
                // Theme keys pass through unchanged, with no check here that the key exists.
                return brushKey;
            }
            else if (brushKey.StartsWith(TempBrushKeyPointSymbol))
            {
                // Exactly one dot is allowed after the prefix. A value such as
                // "TempBrushKey.color_rgb:1.5" splits into three parts and ends at C1.
                var parts = brushKey.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    var opTemp = parts[1];
                    // For "TempBrushKey.color_rgb:255", the text after the first colon ("255") is
                    // parsed as a decimal colour. The whole "color_rgb:255" is passed as brushKey,
                    // for the map lookup and the temporary key.
                    if (opTemp.StartsWith(Tyb_Rgl_color))
                    {
                        var firstColon = opTemp.IndexOf(':');
                        if (GetTybSDKColorStr(opTemp, opTemp.Substring(firstColon + 1), out string outRGLBrushKey))
                            return outRGLBrushKey;
                    }

                    // Also reached when the decimal form fails to parse; "color_rgb:..." then
                    // fails the hex check and yields C1.
                    if (IsValidColorString(opTemp))
                        return Theme.GetTempBrushKeyFromColorStr(opTemp);
                    else return BrushKeys.C1;
                }
            }
            else if (int.TryParse(brushKey, out _))
            {
                return IndexedPalette.IndexToBrushKey(brushKey);
            }

            return BrushKeys.C1;
        }

        public static SolidColorBrush GetSolidColorBrushFromBrushKey(string brushKey)
        {
            return Theme.SolidColorBrushes[GetBrushKey(brushKey)];
        }

        public static Pen GetPenFromBrushKey(string brushKey, double lineThick)
        {
            return Theme.Pens.MakePen(GetBrushKey(brushKey), lineThick, null);
        }

        /// <summary>
        /// Returns true with a key when brushKey is a named colour or decimalNumberStr parses as a
        /// long. Otherwise it returns false with C1, so the out value is always set.
        /// </summary>
        public static bool GetTybSDKColorStr(string brushKey, string decimalNumberStr, out string outputBrushKey)
        {
            if (string.IsNullOrEmpty(brushKey))
            {
                outputBrushKey = BrushKeys.C1;
                return false;
            }

            if (TybSDKColorMap.TryGetValue(brushKey, out var existValue))
            {
                outputBrushKey = existValue;
                return true;
            }

            if (long.TryParse(decimalNumberStr, out var colorValue))
            {
                byte a, r, g, b;

                // A nonzero top byte is used as alpha; otherwise the colour is opaque. So
                // 0x80000000 gets alpha 128, while 0x00FF00 keeps alpha 255.
                if ((colorValue & 0xFF000000) > 0)
                {
                    a = (byte)((colorValue & 0xFF000000) >> 24);
                    r = (byte)((colorValue & 0x00FF0000) >> 16);
                    g = (byte)((colorValue & 0x0000FF00) >> 8);
                    b = (byte)((colorValue & 0x000000FF));
                }
                else
                {
                    r = (byte)((colorValue & 0x00FF0000) >> 16);
                    g = (byte)((colorValue & 0x0000FF00) >> 8);
                    b = (byte)((colorValue & 0x000000FF));
                    a = 0xFF;
                }

                // The low byte goes into the red channel and bits 16 to 23 into blue, a
                // blue-green-red layout. For example, 255 yields alpha 255, red 255, green 0 and
                // blue 0.
                var color = Color.FromArgb(a, b, g, r);
                outputBrushKey = Theme.SolidColorBrushes.GetTempBrushKeyFromColor(color, brushKey);
                return true;
            }

            outputBrushKey = BrushKeys.C1;
            return false;
        }
    }
}
