namespace Weldalio.Plugins
{
    /// <summary>
    /// Gives the brush key that colours a value (the palette's band that holds it).
    /// </summary>
    public interface IBrushKeyGetter
    {
        string GetBrushKey(double value);
    }
}
