/*
 * Keeps frozen brushes and pens for theme drawing, and exposes keyed lookups that resolve theme
 * resources through Theme. Factory returns one frozen SolidColorBrush per Color and builds a new
 * frozen Pen on each call. SourceBrush, SourceDouble and SourceDrawing each have a single static
 * instance behind their Current property, which Theme exposes. SourceDrawing caches the
 * DrawingImages it builds. Once its Init subscribes, it empties that cache whenever Theme raises
 * its colour change, which comes after the drawing resources have been reloaded.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.UI
{
    public static class Factory
    {
        /// <summary>
        /// Keyed by the exact Color value and never emptied, so each distinct colour requested
        /// keeps its brush for the life of the process.
        /// </summary>
        private static Dictionary<Color, SolidColorBrush> BrushCache { get; } = new();

        /// <summary>
        /// Two calls with the same Color, such as Colors.Red twice, return the same brush instance.
        /// Callers must therefore treat the result as shared.
        /// </summary>
        public static SolidColorBrush CreateFrozenSolidColorBrush(Color color)
        {
            if (BrushCache.TryGetValue(color, out var existingBrush))
            {
                return existingBrush;
            }

            var brush = new SolidColorBrush(color);
            // Frozen before it is cached, so the shared instance cannot be changed and, as a
            // frozen Freezable, can be used from threads other than the one that created it.
            brush.Freeze();
            BrushCache.Add(color, brush);
            return brush;
        }

        /// <summary>
        /// Not cached: every call builds and freezes a new Pen, even for the same brush and
        /// thickness. A null dashStyle leaves the Pen's default dash style.
        /// </summary>
        public static Pen CreateFrozenPen(Brush brush, double thickness = 1, DashStyle dashStyle = null)
        {
            Pen pen = new Pen(brush, thickness);
            if (dashStyle != null)
            {
                pen.DashStyle = dashStyle;
            }
            pen.Freeze();
            return pen;
        }
    }

    public class SourceBrush
    {
        private SourceBrush() { }

        static SourceBrush() { }

        internal static SourceBrush Current { get; set; } = new SourceBrush();

        public Brush this[string brushkey] => Theme.SolidColorBrushes[brushkey];

        /// <summary>
        /// Passes initialisation on to the solid-colour source behind the indexer;
        /// Theme.InitFactory calls it when a theme is applied.
        /// </summary>
        public void Init()
        {
            Theme.SolidColorBrushes.Init();
        }
    }

    public static class BrushExtension
    {
        /// <summary>
        /// Returns true only when both arguments are SolidColorBrush and their colours are equal.
        /// Any other brush type gives false, even for two identical instances.
        /// </summary>
        public static bool EqualsRGB(this Brush left, Brush right)
        {
            if (left is SolidColorBrush leftBrush && right is SolidColorBrush rightBrush)
            {
                return leftBrush.EqualsRGB(rightBrush);
            }

            return false;
        }

        public static bool EqualsRGB(this SolidColorBrush leftBrush, SolidColorBrush rightBrush)
        {
            return leftBrush.Color == rightBrush.Color;
        }
    }

    public class SourceDouble
    {
        private SourceDouble() { }

        /// <summary>
        /// The lookup runs through ResourceAsBaseType, so it has to run on Theme's owner thread and
        /// throws when the key is missing or the value is not a double.
        /// </summary>
        public double this[string doublekey] => Theme.ResourceAsBaseType<double>(doublekey);

        internal static SourceDouble Current { get; set; } = new SourceDouble();
    }

    public class SourceDrawing
    {
        private Dictionary<string, DrawingImage> _drawingsResources;
        
        private SourceDrawing() { }

        public Dictionary<string, DrawingImage> DrawingsResources
        {
            get
            {
                if (_drawingsResources == null)
                {
                    _drawingsResources = new Dictionary<string, DrawingImage>();
                }

                return _drawingsResources;
            }
            private set
            {
                _drawingsResources = value;
            }
        }

        /// <summary>
        /// An empty or null key returns null. A key that resolves to a DrawingGroup is cached, so
        /// later calls return the same image until the cache is replaced. A missing key gives a new
        /// image with a null Drawing; it is not cached, so the next call looks the key up again.
        /// </summary>
        public DrawingImage this[string DrawingGroupkey]
        {
            get
            {
                if (string.IsNullOrEmpty(DrawingGroupkey))
                {
                    return null;
                }

                if (DrawingsResources.TryGetValue(DrawingGroupkey, out var value))
                {
                    return value;
                }

                DrawingGroup drawingGroup = Theme.ResourceAs<DrawingGroup>(DrawingGroupkey);
                value = new DrawingImage { Drawing = drawingGroup };

                if (drawingGroup != null)
                {
                    DrawingsResources[DrawingGroupkey] = value;
                }

                return value;
            }
        }

        /// <summary>
        /// Builds a new image on every call and is not cached. The fill brush is read once, at call
        /// time, so the result keeps that colour after a later theme change.
        /// </summary>
        public DrawingImage MakeDrawingFromGeometryGroup(string GeometryGroupkey)
        {
           Brush brush = Theme.Brushes["Brush.C2"];

            var geometryGroup = Theme.ResourceAs<GeometryGroup>(GeometryGroupkey);

            var drawing = new DrawingImage()
            {
                Drawing = new GeometryDrawing()
                {
                    Brush = brush,
                    Geometry = geometryGroup
                }
            };

            return drawing;
        }

        /// <summary>
        /// Replaces the whole cache so that the next indexer calls fetch the drawings again. This
        /// handler runs after RaiseThemeColorChanged has reloaded the drawing dictionaries.
        /// </summary>
        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            DrawingsResources = new Dictionary<string, DrawingImage>();
        }

        public void Init()
        {
            Theme.NewThemeColorChanged += Theme_ThemeColorChanged;
        }

        internal static SourceDrawing Current { get; set; } = new SourceDrawing();
    }
}
