namespace Weldalio.DataVisualization.Interface
{
    public enum CurdType
    {
        /// <summary>
        /// Whether a visual is being added to a canvas or container or removed from it.
        /// </summary>
        Add,
        Remove,
        // 063's trend order line adds its visuals under this name (an alias).
        paintElement = Add,
        // 063's water marks and previous-close line name the two so (aliases).
        Delete = Remove,
        CURD_ADD = Add,
        CURD_DELETE = Remove,
        // 063's delegate detail adds its bars under this name (an alias).
        Build = Add,
        // 063's position line, trade condition line and quick-trade icon add their visuals under these names (aliases).
        Create = Add,
        CreateCurd = Add,
        SVG = Add,
        // 063's resting-order line adds its visuals under this name (an alias).
        AddNew = Add,
    }
}
