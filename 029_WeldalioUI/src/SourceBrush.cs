/*
 * Gives keyed access to theme resources such as brushes, doubles, drawings, fonts, paths, pens,
 * storyboards and strings, mostly through the Theme lookup helpers, each via a single instance
 * held in Current. SourceBrush and SourceSolidColorBrush cache the resource dictionary that holds
 * BrushKeys.F1 and re-resolve it when Theme.NewThemeColorChanged fires. SourceSolidColorBrush also
 * generates translucent variants of theme brushes, stores them in that dictionary under generated
 * keys, and rebuilds them after each theme change so references by key keep resolving. SourceFont
 * writes font size, weight and family values into their dictionaries and raises notification
 * events. ColorExtension supplies the alpha arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
namespace Weldalio.UI{
public  class SourceBrush
    {
        /// <summary>
        /// Brush lookups go to this one dictionary directly, not through the whole application
        /// resource tree.
        /// </summary>
        private  ResourceDictionary TargetRd;
        internal static SourceBrush Current { get; set; } = new SourceBrush();
        private SourceBrush()
        {
            // Current is created by a static initializer, so this runs on first use of the type
            // and reads Application.Current.Resources as they are at that moment.
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);
            Theme.NewThemeColorChanged += new Theme.ThemeColorChangedEventHandler(Theme_ThemeColorChanged);
        }

        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            // Re-resolving is needed because a theme change can load a different dictionary; the
            // old reference would keep returning the previous theme's brushes.
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);
        }

        /// <summary>
        /// 画刷
        /// </summary>
        /// <param name="brushkey"></param>
        /// <returns></returns>
        public System.Windows.Media.Brush this[string brushkey]
        {
            get
            {
                if (string.IsNullOrEmpty(brushkey))
                {
                    return Brushes.Transparent;
                }
                // A missing key or a value that is not a Brush gives null rather than an
                // exception.
                var brush = TargetRd[brushkey] as Brush;
                if (brush == null)
                {
                    return null;
                }
                // This freezes the instance stored in the dictionary itself, so every later caller
                // receives the same read-only brush.
                brush.Freeze();
                return brush;
            }
        }

    }
    public  class SourceDouble
    {
        internal static SourceDouble Current { get; set; } = new SourceDouble();
        private SourceDouble()
        {
        }
        public double this[string doublekey]
        {
            get
            {
                return Theme.ResourceAsBaseType<double>(doublekey);
            }
        }
    }
    public  class SourceDrawing
    {
        internal static SourceDrawing Current { get; set; } = new SourceDrawing();
        private SourceDrawing()
        {
        }
        public System.Windows.Media.DrawingImage this[string DrawingGroupkey]
        {
            get
            {
                if (string.IsNullOrEmpty(DrawingGroupkey))
                    return null;

                // A new DrawingImage wrapper is built on every call around the shared
                // DrawingGroup.
                System.Windows.Media.DrawingGroup drawingGroup = Theme.ResourceAs<DrawingGroup>(DrawingGroupkey);
                DrawingImage drawingImage = new DrawingImage();
                drawingImage.Drawing = drawingGroup;
                return drawingImage;
            }
        }

        public DrawingImage MakeDrawingFromGeometryGroup(string GeometryGroupkey)
        {
            // The brush is resolved once here and captured, so the returned image keeps this
            // colour after a later theme change.
            System.Windows.Media.Brush brush = Theme.Brushes[BrushKeys.C2];
            GeometryGroup geometry = Theme.ResourceAs<GeometryGroup>(GeometryGroupkey);
            System.Windows.Media.GeometryDrawing geometryDrawing = new System.Windows.Media.GeometryDrawing();
            geometryDrawing.Brush = brush;
            geometryDrawing.Geometry = geometry;
            DrawingImage drawingImage = new DrawingImage();
            drawingImage.Drawing = geometryDrawing;
            return drawingImage;

        }


    }
    public  class SourceFont
    {


        internal event FontSizeChangedEventHandler FontSizeChanged;
        internal static SourceFont Current { get; set; } = new SourceFont();


        private SourceFont()
        {
            // DefaultFontFamily is read once at construction; MakeFormattedText later overrides
            // the family per text, so this typeface mainly supplies style and stretch.
            tf = new Typeface(DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        }
        private System.Windows.Media.Typeface tf;
        public double this[string fontkey]
        {
            get
            {
                return Theme.ResourceAsBaseType<double>(fontkey);
            }
        }
        /// <summary>
        /// 设置粗体
        /// </summary>
        /// <param name="WightValue"></param>
        public void SetFontWeight(System.Windows.FontWeight WightValue)
        {
            // Weight and family are written into the dictionary that contains the
            // "FontWeight.Default" key, and SetFontFamily uses the same lookup.
            ResourceDictionary rd = Theme.FindResourceDictionary("FontWeight.Default", Application.Current.Resources);
            rd[FontKeys.FontWeight] = WightValue;
            // No language changes here; LanguageChanged is reused to notify its subscribers,
            // carrying the unchanged current id.
            Theme.Languages.RaiseLanguageChanged(Theme.Languages.CurrentLanguageID);
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        /// <param name="n">标准尺寸</param>
        public void SetFontSize(double n)
        {

            ResourceDictionary rd = Theme.FindResourceDictionary(FontKeys.Smaller, Application.Current.Resources);
            // Seven sizes are spaced one unit apart around n. With n = 14 they are 11 through 17,
            // which matches the fixed Smallest..Biggest values.
            rd[FontKeys.Smallest] = n - 3;
            rd[FontKeys.Smaller] = n - 2;
            rd[FontKeys.Small] = n - 1;
            rd[FontKeys.Normal] = n;
            rd[FontKeys.Big] = n + 1;
            rd[FontKeys.Bigger] = n + 2;
            rd[FontKeys.Biggest] = n + 3;
            Theme.Fonts.RaiseFontsizeChanged(n);
        }
        public void SetFontFamily(System.Windows.Media.FontFamily family)
        {
            ResourceDictionary rd = Theme.FindResourceDictionary("FontWeight.Default", Application.Current.Resources);
            rd[FontKeys.Family] = family;
            Theme.Languages.RaiseLanguageChanged(Theme.Languages.CurrentLanguageID);
        }
        internal void RaiseFontsizeChanged(double size)
        {
            FontSizeChanged?.Invoke(size);
        }


        #region 生成字体格式文本
        public System.Windows.Media.FormattedText MakeFormattedText(string text, System.Windows.Media.Brush brush, double size)
        {
            // Uses the weight currently stored in the theme resources.
            return MakeFormattedText(text, brush, size, Theme.Fonts.FontWeight);
        }
        public System.Windows.Media.FormattedText MakeFormattedText(string text, System.Windows.Media.Brush brush, double size, System.Windows.FontWeight weight)
        {
            System.Windows.Media.FormattedText ret = new FormattedText(text
                , System.Globalization.CultureInfo.CurrentCulture
                , FlowDirection.LeftToRight
                , tf
                , size
                , brush);
            // Weight and family are applied across the whole text, replacing the values carried by
            // tf.
            ret.SetFontWeight(weight);
            ret.SetFontFamily(Theme.Fonts.DefaultFontFamily);
            return ret;
        }
        public FormattedText SetTextDecorations(FormattedText formattedText)
        {
            // Mutates the passed instance across its full length and returns that same object.
            formattedText.SetTextDecorations(System.Windows.TextDecorations.Underline);
            return formattedText;
        }

        public double GetTextHeight(string fontkey)
        {
            System.Windows.Media.Brush brush = System.Windows.Media.Brushes.White;
            // A single CJK glyph is measured to get the line height for the size; the brush has no
            // effect on the height.
            FormattedText formattedText = MakeFormattedText("国", brush, Theme.Fonts[fontkey]);
            return formattedText.Height;
        }
        public double GetTextHeight(double fontsize)
        {
            System.Windows.Media.Brush brush = System.Windows.Media.Brushes.White;
            FormattedText formattedText = MakeFormattedText("国", brush, fontsize);
            return formattedText.Height;
        }
        #endregion


        #region 字体大小
        public double LengthFix
        {
            get
            {
                double n = this[FontKeys.Normal];
                // Exact double comparison against the fixed 14. A stored Normal of 16
                // (SetFontSize(16)) gives 1.1, 18 gives 1.2, and any other value gives 1.
                if (n == Normal + 2)
                {
                    return 1.1;
                }
                if (n == Normal + 4)
                {
                    return 1.2;
                }
                return 1;
            }
        }
        /// <summary>
        /// 最小字体
        /// </summary>
        public double Smallest { get { return 11; } }
        /// <summary>
        /// These are constants, not resources, so they stay the same whatever SetFontSize writes;
        /// FontSize28 and FontSize36 are read live instead.
        /// </summary>
        public double Smaller { get { return 12; } }
        public double Small { get { return 13; } }
        public double Normal { get { return 14; } }
        public double Big { get { return 15; } }
        public double Bigger { get { return 16; } }
        public double Biggest { get { return 17; } }
        public double FontSize28 { get { return this[FontKeys.FontSize28]; } }
        public double FontSize36 { get { return this[FontKeys.FontSize36]; } }
        #endregion
        public System.Windows.FontWeight FontWeight
        {
            get
            {
                return Theme.ResourceAsBaseType<System.Windows.FontWeight>(FontKeys.FontWeight);
            }
        }
        public System.Windows.Media.FontFamily DefaultFontFamily
        {
            get
            {
                return Theme.ResourceAs<System.Windows.Media.FontFamily>(FontKeys.Family);
            }
        }

        public bool IsBigger
        {
            get
            {
                // Same test as LengthFix: true only when the stored Normal size is exactly 16.
                return Theme.Fonts[FontKeys.Normal] == Normal+2;
            }
        }
        public bool IsBiggest
        {
            get
            {
                return Theme.Fonts[FontKeys.Normal] == Normal + 4;
            }
        }
    }
    public class ThemeFontEventArgs : EventArgs
    {
        public double FontSize { get; set; }
        public System.Windows.Media.FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
    }
    public  class SourcePath
    {
        internal static SourcePath Current { get; set; } = new SourcePath();
        private SourcePath()
        {
        }
        public Path MakePath(string geometry_key, string brushKey)
        {
            Path path = new Path();
            // Fill stretches the geometry to the path's own size instead of drawing it at its
            // native coordinates.
            path.Stretch = System.Windows.Media.Stretch.Fill;
            // Resource references, unlike one-time lookups, let the path pick up new values when
            // the resources under these keys are replaced, such as after a theme change.
            path.SetResourceReference(Path.DataProperty, geometry_key);
            path.SetResourceReference(Path.FillProperty, brushKey);
            return path;
        }
        /// <summary>
        /// 查找指定Drawing的资源字典
        /// </summary>
        /// <param name="drawingkey"></param>
        /// <returns></returns>
        public ResourceDictionary FindDrawingResources(string drawingkey)
        {
            return Theme.FindResourceDictionary(drawingkey, Application.Current.Resources);
        }

    }
    public  class SourcePen
    {
        private SourcePen()
        {
        }
        internal static SourcePen Current { get; set; } = new SourcePen();

        /// <summary>
        /// 画笔
        /// </summary>
        /// <param name="penkey"></param>
        /// <returns></returns>
        public Pen this[string penkey]
        {
            get
            {
                return Theme.ResourceAs<System.Windows.Media.Pen>(penkey);
            }
        }


        /// <summary>
        /// 工厂方法、内部使用 Freeze 性能会高一些
        /// </summary>
        /// <param name="brushkey"></param>
        /// <param name="thickness"></param>
        /// <param name="dashStyle"></param>
        /// <returns></returns>
        public Pen MakePen(string brushkey, double thickness, System.Windows.Media.DashStyle dashStyle = null)
        {
            // A call with two or three arguments resolves to this overload, because it omits no
            // optional parameter. The opacity overload is chosen only when all four arguments are
            // given.
            Pen ret = new System.Windows.Media.Pen(Theme.SolidColorBrushes[brushkey], thickness);
            if (dashStyle != null)
            {
                ret.DashStyle = dashStyle;

            }
            ret.Freeze();
            return ret;
        }
        public Pen MakePen(string brushkey, double thickness, System.Windows.Media.DashStyle dashStyle, double opacity = 1)
        {
            // The translucent brush is registered under a generated key in the brush dictionary,
            // so repeated calls with the same key and opacity reuse it.
            Pen ret = new System.Windows.Media.Pen(Theme.SolidColorBrushes.MakeOpacityBrush(brushkey, opacity), thickness);
            if (dashStyle != null)
            {
                ret.DashStyle = dashStyle;

            }
            ret.Freeze();
            return ret;
        }
        /// <summary>
        /// 厚度为1的Pen
        /// </summary>
        /// <param name="brushkey"></param>
        /// <returns></returns>
        public Pen MakePen(string brushkey)
        {
            Pen ret = new System.Windows.Media.Pen(Theme.SolidColorBrushes[brushkey], 1);
            ret.Freeze();
            return ret;
        }
        /// <summary>
        /// 工厂方法、内部使用 Freeze 性能会高一些
        /// </summary>
        /// <param name="brush"></param>
        /// <param name="thickness"></param>
        /// <param name="dashStyle"></param>
        /// <returns></returns>
        public Pen CreateFrozenPen(Brush brush, double thickness, System.Windows.Media.DashStyle dashStyle = null)
        {
            // The caller's brush is used as given, without any key lookup.
            Pen ret = new System.Windows.Media.Pen(brush, thickness);
            if (dashStyle != null)
            {
                ret.DashStyle = dashStyle;
            }
            ret.Freeze();
            return ret;

        }

        public Point FixPoint(Point P, double LineThickness)
        {
            // Point is a struct, so only the local copy moves and the caller's point is unchanged.
            // Thickness 1 turns (10,10) into (10.5,10.5).
            double diff = LineThickness / 2;
            P.X += diff;
            P.Y += diff;
            return P;
        }
    }
    public  class SourceSolidColorBrush
    {

        public ResourceDictionary BrushesResources
        {
            get
            {
                return TargetRd;
            }
        }
        /// <summary>
        /// The dictionary that holds BrushKeys.F1; generated opacity brushes are written into it as
        /// well.
        /// </summary>
        private ResourceDictionary TargetRd; 
        internal static SourceSolidColorBrush Current { get; set; } = new SourceSolidColorBrush();
        private SourceSolidColorBrush()
        {
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);
            Theme.NewThemeColorChanged += new Theme.ThemeColorChangedEventHandler(Theme_ThemeColorChanged);
        }

        /// <summary>
        /// Every generated variant, recording its generated key, source key and opacity, so theme
        /// changes can rebuild them.
        /// </summary>
        private List<OpacityBrush> OpacityList = new List<OpacityBrush>();
        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            var oldRd = TargetRd;
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);
            // Each variant is regenerated from its source brush under the same generated key. If
            // the source no longer resolves, the previous brush is copied across from the old
            // dictionary when it held one.
            foreach (var item in OpacityList)
            {
                SolidColorBrush target = null;
                var brush = Theme.ResourceAs<SolidColorBrush>(item.BrushKey);
                if (brush != null)
                {
                    target = brush.OfStrength(item.OpacityValue);
                    TargetRd[item.ResourceKey] = target;
                }
                else if (oldRd != null && oldRd.Contains(item.ResourceKey))
                {
                    TargetRd[item.ResourceKey] = oldRd[item.ResourceKey];
                }
            }
        }


        public SolidColorBrush this[string brushkey]
        {
            get
            {
                if (string.IsNullOrEmpty(brushkey))
                {
                    return Brushes.Transparent;
                }
                // Unlike SourceBrush, this returns null for a value that is not a SolidColorBrush
                // and freezes only when a brush is found.
                var brush = TargetRd[brushkey] as SolidColorBrush;
                if (brush != null)
                {
                    brush.Freeze();
                }
                return brush;
            }
        }
        private long Instid;
        private long IncreaseInstanceID()
        {
            // Interlocked increment starting from 0, so the first generated key is
            // "OpacityBrush.1".
            return System.Threading.Interlocked.Increment(ref Instid);
        }

        public string MakeOpacityBrushKey(string brushkey, double opacity)
        {
            // Reuse needs an exact match on both source key and opacity. ("X", 0.5) twice yields
            // the same generated key, while 0.5 and 0.50001 produce separate entries.
            var buff = OpacityList.Find(o => o.BrushKey == brushkey && o.OpacityValue == opacity);
            if (buff != null)
                return buff.ResourceKey;
            var ret = brushkey;
            SolidColorBrush target = null;
            var brush = Theme.ResourceAs<SolidColorBrush>(brushkey);
            if (brush != null)
            {
                target = brush.OfStrength(opacity);
                ret = $"OpacityBrush.{IncreaseInstanceID()}";
                OpacityList.Add(new OpacityBrush(ret, brushkey, opacity));
                TargetRd[ret] = target;
            }
            // When brushkey does not resolve to a SolidColorBrush, the original key comes back and
            // nothing is registered.
            return ret;
        }

        public SolidColorBrush MakeOpacityBrush(string brushkey,double opacity)
        {
            var buff = OpacityList.Find(o => o.BrushKey == brushkey && o.OpacityValue == opacity);
            // The cached path goes through the indexer, which freezes the stored brush.
            if (buff != null)
                return this[buff.ResourceKey];
            var ret = brushkey;
            SolidColorBrush target = null;
            var brush = Theme.ResourceAs<SolidColorBrush>(brushkey);
            if (brush != null)
            {
                target = brush.OfStrength(opacity);
                ret = $"OpacityBrush.{IncreaseInstanceID()}";
                OpacityList.Add(new OpacityBrush(ret, brushkey, opacity));
                TargetRd[ret] = target;
            }
            // Null when the source key does not resolve to a SolidColorBrush, because target stays
            // unset.
            return target;
        }
    }
    /// <summary>
    /// Registry entry linking a generated resource key to the source brush key and opacity it was
    /// derived from.
    /// </summary>
    sealed class OpacityBrush
    {
        public string BrushKey = string.Empty;
        public double OpacityValue = 1;
        public string ResourceKey = string.Empty;
        public OpacityBrush(string resourcekey, string brushkey, double opacityvalue)
        {
            this.ResourceKey = resourcekey;
            this.OpacityValue = opacityvalue;
            this.BrushKey = brushkey;
        }

        public override bool Equals(object obj)
        {
            var buff = obj as OpacityBrush;
            // Compares source key and opacity only; ResourceKey is ignored.
            return buff != null && buff.BrushKey == this.BrushKey && buff.OpacityValue == this.OpacityValue;
        }
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
        public override string ToString()
        {
            return this.ResourceKey ?? "";
        }
    }
    public static class ColorExtension
    {
        public static System.Windows.Media.SolidColorBrush OfStrength(this System.Windows.Media.SolidColorBrush brush, double strength = 0.75)
        {
            if (strength < 0.0 || strength > 1.0)
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            // The fraction is scaled to a byte by truncation: 0.75 × 255 = 191.25 becomes 191,
            // which matches the byte overload's default, and 0.5 becomes 127.
            return brush.OfStrength((byte)(strength * 255.0));
        }

        public static System.Windows.Media.SolidColorBrush OfStrength(this System.Windows.Media.Color color, double strength = 0.75)
        {
            if (strength < 0.0 || strength > 1.0)
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            return new SolidColorBrush(color).OfStrength((byte)(strength * 255.0));
        }

        public static System.Windows.Media.SolidColorBrush OfStrength(this System.Windows.Media.Brush brush, double strength = 0.75)
        {
            if (strength < 0.0 || strength > 1.0)
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            // The cast throws InvalidCastException for any brush that is not a SolidColorBrush,
            // such as a gradient.
            return ((SolidColorBrush)brush).OfStrength((byte)(strength * 255.0));
        }

        public static System.Windows.Media.SolidColorBrush OfStrength(this System.Windows.Media.SolidColorBrush colorBrush, byte strength = 191)
        {
            var Target = colorBrush.Color;
            // The source colour's own alpha is replaced, not scaled, and 0 becomes 1, so the
            // result is never fully transparent. Color is a struct, so the source brush is
            // untouched.
            Target.A = strength == 0 ? (byte)1 : strength;
            return new SolidColorBrush(Target);
        }
    }
    public  class SourceStoryboard
    {
        internal static SourceStoryboard Current { get; set; } = new SourceStoryboard();
        private SourceStoryboard()
        {
        }
        public Storyboard this[string storyboardkey]
        {
            get
            {
                // Straight lookup by key through Theme.ResourceAs, with no caching.
                return Theme.ResourceAs<Storyboard>(storyboardkey);
            }
        }
    }
    /// <summary>
    /// 字符串
    /// </summary>
    public  class SourceString
    {
        internal static SourceString Current { get; set; } = new SourceString();
        private SourceString()
        {
        }

        public string this[string stringkey]
        {
            get
            {
                return Theme.ResourceAs<string>(stringkey);
            }
        }
    }
    /// <summary>
    /// Plain pair of bounds; nothing here checks that Start is not greater than End.
    /// </summary>
    public struct DoubleRange: IValueRange<double>
    {
        public double Start { get; set; }
        public double End { get; set; }
    }
}
