/*
 * Resolves theme solid-colour brushes by key from the resource dictionary that holds "Brush.F1",
 * and derives translucent variants from them. MakeOpacityBrushKey stores a translucent copy under
 * a generated key in that dictionary and records it in OpacityList. Once Init has subscribed to
 * the theme colour change, each change re-finds the dictionary and rewrites every recorded key
 * from the new base brush, so dynamic references to those keys pick up the new colours.
 * MakeOpacityBrush returns an unregistered copy instead, and ColorExtension does the alpha
 * arithmetic for all of them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI
{
    /// <summary>
    /// 画刷管理类
    /// </summary>
    public class SourceSolidColorBrush
    {
        #region 单例实现
        //在类中设置一个私有的静态变量，用来保存类的唯一的实例
        internal static SourceSolidColorBrush Current { get; set; } = new SourceSolidColorBrush();
        //设置类的构造函数为私有的，是为了保证该类不被实例化

        private ResourceDictionary _brushesResources;
        /// <summary>
        /// 画刷集合字典
        /// </summary>
        public ResourceDictionary BrushesResources
        {
            get
            {
                // The dictionary is looked up lazily. While the search finds nothing the field
                // stays null, and the next access searches again.
                if (this._brushesResources == null)
                {
                    this._brushesResources = Theme.FindResourceDictionary("Brush.F1", Application.Current.Resources);
                }
                return this._brushesResources;
            }
            private set
            {
                this._brushesResources = value;
            }
        }

        /// <summary>
        /// Holds every generated opacity key with its base key and opacity. Entries are only added,
        /// and each one is rewritten on a theme colour change.
        /// </summary>
        private List<OpacityBrush> OpacityList = new List<OpacityBrush>();

        private SourceSolidColorBrush()
        {
        }

        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            BrushesResources = Theme.FindResourceDictionary("Brush.F1", Application.Current.Resources);
            foreach (var item in OpacityList)
            {
                // The indexer never returns null. A base key missing from the new dictionary
                // yields Transparent, and the entry is rebuilt from that.
                var brush = this[item.BrushKey];
                if (brush != null)
                {
                    if (this.BrushesResources != null)
                    {
                        var newbrush = brush.OfStrength(item.OpacityValue);
                        this.BrushesResources[item.ResourceKey] = newbrush;
                    }
                }
            }
        }

        /// <summary>
        /// Hevo库里的画刷，没有则返回空画刷
        /// </summary>
        /// <returns></returns>
        public SolidColorBrush this[string brushkey]
        {
            get
            {
                // Never null: an empty key, no dictionary, a missing key, or a value that is not a
                // SolidColorBrush all give Brushes.Transparent.
                if (string.IsNullOrEmpty(brushkey) || BrushesResources == null)
                {
                    return Brushes.Transparent;
                }
                var br = BrushesResources[brushkey] as SolidColorBrush;
                if (br != null)
                {
                    // Freezes the stored resource itself, so every later user of this key shares
                    // one immutable brush.
                    br.Freeze();
                    return br;
                }
                return Brushes.Transparent;
            }
        }

        #endregion 单例实现
        private long Instid;
        //单调自动序列
        private long IncreaseInstanceID()
        {
            // The interlocked increment gives 1, 2, 3 and so on, so generated keys stay unique
            // even across threads.
            return System.Threading.Interlocked.Increment(ref Instid);
        }

        /// <summary>
        /// 生成一个透明色画刷
        /// </summary>
        /// <param name="brushkey"></param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public string MakeOpacityBrushKey(string brushkey, double opacity)
        {

            // Reuse needs an exact double match. A second call with ("Brush.F1", 0.5) returns the
            // same key, but an opacity computed as 0.50000001 registers a new one.
            OpacityBrush f = this.OpacityList.Find(o => (o.BrushKey == brushkey && o.OpacityValue == opacity));

            if (f != null)
            {
                return f.ResourceKey;
            }
            // The base key itself is returned when opacity is 1 or when there is no dictionary to
            // store a copy in.
            string localkey = brushkey;

            var baseBrush = this[brushkey];
            if (baseBrush != null)
            {
                if (opacity != 1)
                {
                    if (this.BrushesResources == null)
                    {
                        return localkey;
                    }

                    var newBrush = baseBrush.OfStrength(opacity);
                    // The first call with opacity 0.5 stores a copy with alpha 127 under
                    // "OpacityBrush.1". An opacity outside 0 to 1 is recorded as given, but the
                    // stored copy is fully opaque.
                    localkey = $"OpacityBrush.{IncreaseInstanceID()}";
                    this.OpacityList.Add(new OpacityBrush(localkey, brushkey, opacity));
                    this.BrushesResources[localkey] = newBrush;
                }
            }

            return localkey;
        }

        /// <summary>
        /// 生成一个透明色画刷
        /// </summary>
        /// <param name="brushkey"></param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public SolidColorBrush MakeOpacityBrush(string brushkey, double opacity = 1)
        {
            if (string.IsNullOrEmpty(brushkey)) return null;

            var baseBrush = this[brushkey];
            if (baseBrush == null)
            {
                return null;
            }

            // Returns a fresh frozen copy that is not registered, so it keeps its colour across
            // theme changes; opacity 1 returns the shared dictionary brush.
            if (opacity != 1)
            {
                return baseBrush.OfStrength(opacity);
            }

            return baseBrush;

        }

        public void Init()
        {
            // Until this runs, generated opacity keys are not refreshed on theme colour changes.
            // Each call adds one more subscription.
            Theme.NewThemeColorChanged += Theme_ThemeColorChanged;
        }

        /// <summary>A frozen brush of this colour: <see cref="Factory.CreateFrozenSolidColorBrush"/>, as callers reach it through the brushes.</summary>
        /// <summary>
        /// The temporary brush key of a colour that an indicator's formula gives by number (brushKey, the
        /// text it came in): "TempBrushKey." and that text, its brush (frozen, of the colour) put beside the
        /// theme's brushes on first use, as Theme.GetTempBrushKeyFromColorStr does for a colour given as text.
        /// With no theme dictionary the key is returned all the same.
        /// </summary>
        public string GetTempBrushKeyFromColor(Color color, string brushKey)
        {
            string key = "TempBrushKey." + brushKey;
            // Only the first call for a brushKey stores a brush. Later calls with the same
            // brushKey and another colour return the key and keep the first colour.
            if (BrushesResources != null && !(BrushesResources[key] is SolidColorBrush))
            {
                BrushesResources[key] = CreateFrozenSolidColorBrush(color);
            }
            return key;
        }

        public SolidColorBrush CreateFrozenSolidColorBrush(Color color)
        {
            return Factory.CreateFrozenSolidColorBrush(color);
        }
    }

    sealed class OpacityBrush
    {
        public string ResourceKey = string.Empty;
        public double OpacityValue = 1;
        public string BrushKey = string.Empty;
        public OpacityBrush(string resourcekey, string brushkey, double opacityvalue)
        {
            ResourceKey = resourcekey;
            OpacityValue = opacityvalue;
            BrushKey = brushkey;
        }

        /// <summary>
        /// Two records are equal when their base key and opacity match, whatever their generated
        /// keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            var a = obj as OpacityBrush;
            return a != null && (a.BrushKey == this.BrushKey && a.OpacityValue == this.OpacityValue);
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
            return ResourceKey ?? "";
        }
    }

    public static class ColorExtension
    {
        /// <summary>
        /// 获取具有透明度的画刷
        /// 往往用于300B画刷色到400B画刷色的过渡。
        /// 解决多背景透明度浮动问题。
        /// </summary>
        /// <param name="brush">任意画刷(300B)</param>
        /// <param name="strength">透明度 值为0-1(透明600B)</param>
        /// <returns>具有透明度的画刷(透明600B)</returns>
        public static SolidColorBrush OfStrength(this SolidColorBrush brush, double strength = 0.75)
        {
            // Out-of-range strength falls back to fully opaque here, whereas the Color and Brush
            // overloads throw.
            if (strength < 0.0 || strength > 1.0)
            {
                strength = 1;
            }
            // The byte is truncated, not rounded: 0.75 gives 191.25, stored as 191.
            return brush.OfStrength((byte)(strength * 255));
        }

        /// <summary>
        /// 获取具有透明度的画刷
        /// 往往用于300B画刷色到400B画刷色的过渡。
        /// 解决多背景透明度浮动问题。
        /// </summary>
        /// <param name="color">任意颜色(300B)</param>
        /// <param name="strength">透明度 值为0-1(透明600B)</param>
        /// <returns>具有透明度的画刷(透明600B)</returns>
        public static SolidColorBrush OfStrength(this Color color, double strength = 0.75)
        {
            if (strength < 0.0 || strength > 1.0)
            {
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }
            return new SolidColorBrush(color).OfStrength((byte)(strength * 255));
        }

        public static SolidColorBrush OfStrength(this Brush brush, double strength = 0.75)
        {
            if (strength < 0.0 || strength > 1.0)
            {
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }
            // A brush that is not a SolidColorBrush throws InvalidCastException.
            return ((SolidColorBrush)brush).OfStrength((byte)(strength * 255));
        }
        /// <summary>
        /// 获取具有透明度的画刷
        /// 往往用于300B画刷色到400B画刷色的过渡。
        /// 解决多背景透明度浮动问题。
        /// </summary>
        /// <param name="colorBrush">任意画刷(300B)</param>
        /// <param name="strength">透明度 值为(191-255)(透明)</param>
        /// <returns>具有透明度的画刷(透明600B)</returns>
        public static SolidColorBrush OfStrength(this SolidColorBrush colorBrush, byte strength = 191)
        {
            // Color is a struct, so only the copy's alpha changes and the source brush is
            // untouched.
            Color tmp_color = colorBrush.Color;
            if (strength == 0)
            {
                // Strength 0, or any double strength below 1/255 such as 0.003, ends here as alpha
                // 1.
                tmp_color.A = 1;//小于1的话这画刷便理论上为空
            }
            else
            {
                tmp_color.A = strength;
            }

            var result = new SolidColorBrush(tmp_color);
            result.Freeze();
            return result;
        }
    }
}
