using System.Windows;

namespace Weldalio.Table.Core.Views.Layers
{
/// <summary>
/// Represents the result of a hit test against a render layer
/// </summary>
public class HitTestResult
{
    /// <summary>
    /// Gets or sets the layer that was hit
    /// </summary>
    public RenderLayer? Layer { get; set; }

    /// <summary>
    /// Gets or sets the object that was hit
    /// </summary>
    public object? HitObject { get; set; }

    /// <summary>
    /// Gets or sets the point of the hit
    /// </summary>
    public Point HitPoint { get; set; }
}
}
