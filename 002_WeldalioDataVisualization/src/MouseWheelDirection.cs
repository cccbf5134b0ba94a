namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The way the mouse wheel turns: Up away from the user (a positive delta), Down towards.
    /// </summary>
    public enum MouseWheelDirection
    {
        Up,
        Down
    }
}
