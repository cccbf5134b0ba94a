/*
 * Hands out frozen pens made from theme solid-colour brushes. Some are built fresh with a chosen
 * thickness, opacity or dash style; others are shared pens of thickness 1, cached per brush key.
 * Init subscribes to the theme colour change, after which every cached pen is rebuilt from the
 * current brush, while pens already handed out stay frozen in the old colour. The indexer reads a
 * pen stored directly as a theme resource.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace Weldalio.UI
{
    /// <summary>
    /// 资源笔管理类
    /// 2014年6月21日 1.2.1
    /// </summary>
    public class SourcePen
    {
        //在类中设置一个私有的静态变量，用来保存类的唯一的实例
        internal static SourcePen Current { get; set; } = new SourcePen();
        //设置类的构造函数为私有的，是为了保证该类不被实例化
        private SourcePen()
        {
        }

        /// <summary>The pen a theme resource key names.</summary>
        public Pen this[string penkey] => Theme.ResourceAs<Pen>(penkey);

        public Pen MakePen(string brushkey, double thickness, DashStyle dashStyle = null)
        {
            var p = new Pen(Theme.SolidColorBrushes[brushkey], thickness);
            if (dashStyle != null)
            {
                p.DashStyle = dashStyle;
            }

            // Freezing makes the pen immutable, so it will not follow later theme colour changes.
            p.Freeze();
            return p;
        }

        //创建一个笔，采用
        public Pen MakePen(string brushkey, double thickness, double opacity, DashStyle dashStyle = null)
        {
            SolidColorBrush bh = Theme.SolidColorBrushes[brushkey];
            // Opacity 1 keeps the brush as it is. Any other value gives a frozen copy with alpha
            // (byte)(opacity*255), so 0.5 gives 127, and a value outside 0 to 1 gives full alpha.
            if (bh != null && opacity != 1)
            {
                bh = bh.OfStrength(opacity);
            }

            Pen p = new Pen(bh, thickness);
            if (dashStyle != null)
            {
                p.DashStyle = dashStyle;
            }

            p.Freeze();
            return p;
        }

        public Pen MakePen(string brushkey)
        {
            // Returns the shared cached pen of thickness 1, so the same instance comes back for
            // the same key.
            return GetCachePen(brushkey);
        }

        public Pen CreateFrozenPen(Brush brush, double thickness = 1, DashStyle dashStyle = null)
        {
            var p = new Pen(brush, thickness);
            if (dashStyle != null)
            {
                p.DashStyle = dashStyle;
            }

            p.Freeze();
            return p;
        }

        public Point FixPoint(Point P, double LineThickness)
        {
            // Shifts both coordinates by half the thickness: thickness 1 moves (10, 20) to (10.5,
            // 20.5). Point is a value type, so the caller's point is unchanged.
            double Fix = LineThickness / 2;
            P.X = P.X + Fix;
            P.Y = P.Y + Fix;
            return P;
        }

        #region Pen_Cache

        /// <summary>
        /// 缓存常用color的Pen注册
        /// </summary>
        /// <returns></returns>
        private readonly Dictionary<string, Pen> _pensCache = new Dictionary<string, Pen>();

        //获取一个缓存的画笔颜色
        public Pen GetCachePen(string brushKey)
        {
            Pen pen;
            if (!_pensCache.TryGetValue(brushKey, out pen))
            {
                pen = new Pen(Theme.SolidColorBrushes[brushKey], 1);
                pen.Freeze();
                _pensCache[brushKey] = pen;
            }

            return pen;
        }

        /// <summary>
        /// 重新获取创建所有Pen
        /// </summary>
        /// <returns></returns>
        private void ReloadPensCache()
        {
            // Only the values are replaced; the loop runs over a copy of the keys.
            foreach (var s in new List<string>(_pensCache.Keys))
            {
                var p = new Pen(Theme.SolidColorBrushes[s], 1);
                p.Freeze();
                _pensCache[s] = p;
            }
        }
        #endregion Pen_Cache

        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            ReloadPensCache();
        }

        public void Init()
        {
            Theme.NewThemeColorChanged += Theme_ThemeColorChanged;
        }
    }
}
