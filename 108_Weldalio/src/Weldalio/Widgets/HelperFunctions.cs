using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The commands DrawingCanvas and the tools run over the canvas's drawings:
    /// select or unselect all, delete one, the selection or all, bring the selection to the
    /// front or back, and apply the canvas's line width, colour and text font to the selected
    /// drawings (when asked, a change is saved with the other drawings of the security).
    /// </summary>
    public static class HelperFunctions
    {
        public static Cursor DefaultCursor => Cursors.Arrow;

        private static IEnumerable<GraphicsBase> Drawings(DrawingCanvas canvas)
        {
            return canvas.GraphicsList.OfType<GraphicsBase>().ToList();
        }

        private static IEnumerable<GraphicsBase> Selection(DrawingCanvas canvas)
        {
            return Drawings(canvas).Where(g => g.IsSelected).ToList();
        }

        public static void SelectAll(DrawingCanvas canvas)
        {
            foreach (GraphicsBase g in Drawings(canvas))
                g.IsSelected = true;
        }

        public static void UnselectAll(DrawingCanvas canvas)
        {
            foreach (GraphicsBase g in Drawings(canvas))
                g.IsSelected = false;
        }

        public static bool DeleteGraphics(DrawingCanvas canvas, GraphicsBase graphics)
        {
            if (!canvas.GraphicsList.Contains(graphics))
                return false;
            canvas.GraphicsList.Remove(graphics);
            return true;
        }

        public static bool DeleteSelection(DrawingCanvas canvas)
        {
            bool deleted = false;
            foreach (GraphicsBase g in Selection(canvas))
                deleted |= DeleteGraphics(canvas, g);
            return deleted;
        }

        /// <summary>
        /// Deletes every drawing but the price-warning lines; holding-cost lines stay when the user
        /// restores the defaults (isUserDeleteAll), as the canvas's own clearing keeps them.
        /// </summary>
        public static void DeleteAll(DrawingCanvas canvas, bool isUserDeleteAll)
        {
            foreach (GraphicsBase g in Drawings(canvas))
            {
                if (g is GraphicsWarnLine || (isUserDeleteAll && g is GraphicsPositionLine))
                    continue;
                canvas.GraphicsList.Remove(g);
            }
        }

        public static void MoveSelectionToFront(DrawingCanvas canvas)
        {
            foreach (GraphicsBase g in Selection(canvas))
            {
                canvas.GraphicsList.Remove(g);
                canvas.GraphicsList.Add(g);
            }
        }

        public static void MoveSelectionToBack(DrawingCanvas canvas)
        {
            foreach (GraphicsBase g in Selection(canvas).Reverse())
            {
                canvas.GraphicsList.Remove(g);
                canvas.GraphicsList.Insert(0, g);
            }
        }

        /// <summary>Whether a drawing is selected for the properties to apply to.</summary>
        public static bool CanApplyProperties(DrawingCanvas canvas)
        {
            return Selection(canvas).Any();
        }

        /// <summary>Applies the canvas's line width, colour and text font to the selection, and saves.</summary>
        public static void ApplyProperties(DrawingCanvas canvas)
        {
            ApplyLineWidth(canvas, canvas.LineWidth, false);
            ApplyColor(canvas, DrawingCanvas_instance.get_instance().ObjectColor, false);
            ApplyFontFamily(canvas, canvas.TextFontFamilyName, false);
            ApplyFontStyle(canvas, canvas.TextFontStyle, false);
            ApplyFontWeight(canvas, canvas.TextFontWeight, false);
            ApplyFontStretch(canvas, canvas.TextFontStretch, false);
            ApplyFontSize(canvas, canvas.TextFontSize, true);
        }

        public static bool ApplyLineWidth(DrawingCanvas canvas, double value, bool save)
        {
            return Apply(Selection(canvas), g => g.LineWidth = value, save);
        }

        public static bool ApplyColor(DrawingCanvas canvas, Color value, bool save)
        {
            return Apply(Selection(canvas), g => g.ObjectColor = value, save);
        }

        public static bool ApplyFontFamily(DrawingCanvas canvas, string value, bool save)
        {
            return Apply(Selection(canvas).OfType<GraphicsText>(), g => g.TextFontFamilyName = value, save);
        }

        public static bool ApplyFontStyle(DrawingCanvas canvas, FontStyle value, bool save)
        {
            return Apply(Selection(canvas).OfType<GraphicsText>(), g => g.TextFontStyle = value, save);
        }

        public static bool ApplyFontWeight(DrawingCanvas canvas, FontWeight value, bool save)
        {
            return Apply(Selection(canvas).OfType<GraphicsText>(), g => g.TextFontWeight = value, save);
        }

        public static bool ApplyFontStretch(DrawingCanvas canvas, FontStretch value, bool save)
        {
            return Apply(Selection(canvas).OfType<GraphicsText>(), g => g.TextFontStretch = value, save);
        }

        public static bool ApplyFontSize(DrawingCanvas canvas, double value, bool save)
        {
            return Apply(Selection(canvas).OfType<GraphicsText>(), g => g.TextFontSize = value, save);
        }

        /// <summary>Sets a property of each drawing and draws it again; saves the drawings when asked and one changed.</summary>
        private static bool Apply<T>(IEnumerable<T> drawings, Action<T> set, bool save) where T : GraphicsBase
        {
            bool changed = false;
            foreach (T g in drawings)
            {
                set(g);
                g.is_user_changed_drawline = true;
                g.RefreshDrawing();
                changed = true;
            }
            if (changed && save)
            {
                var lines = drawline_instance.get_instance();
                lines._Widget.save_draw_line_to_xml(lines.get_cur_security(), lines.get_cur_period());
            }
            return changed;
        }
    }
}
