using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Table.Core.ViewModels;
using Weldalio.Table.Core.Views.Layers;

namespace Weldalio.Table.Core.Views.Layers
{
/// <summary>
/// Extension methods for adding tooltip layer to a canvas
/// </summary>
public static class TooltipLayerExtensions
{
    private static readonly ConditionalWeakTable<TooltipLayer, SizeChangedEventHandler> SizeHandlers =
        new ConditionalWeakTable<TooltipLayer, SizeChangedEventHandler>();

    /// <summary>
    /// Adds a tooltip layer to a parent canvas
    /// </summary>
    /// <param name="parentCanvas">The parent canvas</param>
    /// <param name="tableViewModel">The table view model</param>
    /// <returns>The created tooltip layer</returns>
    public static TooltipLayer AddTooltipLayer(this Canvas parentCanvas, TableViewModel tableViewModel)
    {
        var tooltipLayer = new TooltipLayer(tableViewModel);
        // ActualWidth and ActualHeight are 0 before the canvas is measured, so the layer starts at
        // zero size until SizeChanged fires.
        tooltipLayer.Width = parentCanvas.ActualWidth;
        tooltipLayer.Height = parentCanvas.ActualHeight;

        // The handler is unsubscribed by RemoveTooltipLayer.
        SizeChangedEventHandler sizeHandler = (s, e) =>
        {
            tooltipLayer.Width = e.NewSize.Width;
            tooltipLayer.Height = e.NewSize.Height;
        };
        parentCanvas.SizeChanged += sizeHandler;
        SizeHandlers.Add(tooltipLayer, sizeHandler);

        parentCanvas.Children.Add(tooltipLayer);
        // Initialize runs only after the layer is in the canvas's children.
        tooltipLayer.Initialize();
        
        return tooltipLayer;
    }

    /// <summary>
    /// Removes and disposes a tooltip layer from a parent canvas
    /// </summary>
    /// <param name="parentCanvas">The parent canvas</param>
    /// <param name="tooltipLayer">The tooltip layer to remove</param>
    public static void RemoveTooltipLayer(this Canvas parentCanvas, TooltipLayer? tooltipLayer)
    {
        if (tooltipLayer is not null)
        {
            if (SizeHandlers.TryGetValue(tooltipLayer, out var sizeHandler))
            {
                parentCanvas.SizeChanged -= sizeHandler;
                SizeHandlers.Remove(tooltipLayer);
            }
            // The layer is disposed before it leaves the canvas; a null layer is ignored.
            tooltipLayer.Dispose();
            parentCanvas.Children.Remove(tooltipLayer);
        }
    }
}
}
