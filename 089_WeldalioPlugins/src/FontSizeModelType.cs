namespace Weldalio.Plugins
{
    /// <summary>
    /// Font size of the block-same grids. Each value is the size itself: the grids set
    /// StyleProperties.FontSize to the value.
    /// </summary>
    public enum FontSizeModelType
    {
        Small = 12,
        Normal = 14,
        Large = 16
    }
}
