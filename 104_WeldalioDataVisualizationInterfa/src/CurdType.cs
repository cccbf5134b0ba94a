namespace Weldalio.DataVisualization.Interface
{
    public enum CurdType
    {
        /// <summary>
        /// Whether a visual is being added to a canvas or container or removed from it.
        /// </summary>
        Add,
        Remove,
    }
}
