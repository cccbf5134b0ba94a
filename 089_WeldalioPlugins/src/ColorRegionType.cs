namespace Weldalio.Plugins
{
    /// <summary>
    /// The region of the block column that a palette colour is shaded for: its number ends the
    /// region's brush key ("Brush.Red" with Title gives "Brush.Red1").
    /// </summary>
    public enum ColorRegionType
    {
        Title = 1,
        GridHeader = 2,
        GridBack = 3,
    }
}
