namespace Weldalio.Widgets
{
    /// <summary>
    /// Marks the star-sky chart's drawing layers (visual and its subclasses); no caller reads a
    /// member through it.
    /// </summary>
    public interface IVisual
    {
    }
}
