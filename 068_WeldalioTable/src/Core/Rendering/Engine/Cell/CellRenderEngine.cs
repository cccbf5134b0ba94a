/*
 * Maps cell type strings to renderers and draws one cell at a time. The constructor registers four
 * renderers, and RegisterRenderer adds or replaces one per key. DrawCell finds the renderer for
 * the meta's CellType and lets it pre-render against the bounds and mouse point. It then caps any
 * formatted text to the cell size and hands the result to Render.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.InternalModule;
using Weldalio.Table.Infrastructure.Utils;
using Weldalio.Table.Core.Rendering.Cell;

namespace Weldalio.Table.Core.Rendering.Engine.Cell
{
    internal class CellRenderEngine
    {
        private readonly Dictionary<string, ICellRenderer> _renderers = new Dictionary<string, ICellRenderer>();

        private readonly int Padding = 6;

        public CellRenderEngine()
        {
            RegisterRenderer(CellRenderers.Text, new TextRenderer());
            RegisterRenderer("IconText", new IconTextRender());
            RegisterRenderer(CellRenderers.Icon, new IconRenderer());
            RegisterRenderer("IconTextCombo", new IconTextComboRender());
        }

        public ICellRenderer GetCellRenderer(string cellType)
        {
            // An unregistered type throws KeyNotFoundException here, while DrawCell just returns
            // for the same case.
            return _renderers[cellType];
        }

        public void RegisterRenderer(string cellType, ICellRenderer renderer)
        {
            _renderers[cellType] = renderer;
        }

        public void DrawCell(DrawingContext dc, ICellMetaData meta, Rect bounds,Point mousePoint,bool allowPartialIconRendering = false)
        {
            // An unknown type returns without touching meta.RenderResult, so any earlier result
            // stays in place.
            if (!_renderers.TryGetValue(meta.CellType, out var renderer))
                return;
            // Zero or negative size, e.g. a column squeezed to 0 px wide, draws nothing and clears
            // the stored result.
            if(bounds.Width <= 0 || bounds.Height <= 0)
            {
                meta.RenderResult = null;
                return;
            }

            var renderContext = new RenderContext
            {
                AvailableBounds = bounds,
                MouseOverPoint = mousePoint,
                AllowPartialIconRendering = allowPartialIconRendering
            };
            CellRenderResult result = renderer.PreRender(meta,renderContext);
            // A renderer can decline to draw by returning null; the stored result is then cleared
            // as for empty bounds.
            if (result == null)
            {
                meta.RenderResult = null;
                return;
            }
            if (result.FormattedText != null)
            {
                // Applied after PreRender and before Render, so the text Render gets is limited to
                // the cell's width and height.
                FormattedTextHelper.SetMaxTextWidth(result.FormattedText, bounds.Width);
                FormattedTextHelper.SetMaxTextHeight(result.FormattedText, bounds.Height);
            }
            renderer.Render(dc, result, bounds);
        }
    }
}
