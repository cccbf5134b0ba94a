namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// What a title-bar event asks of an indicator title.
    /// </summary>
    public enum TitleOperationType
    {
        Delete,
    }
}
