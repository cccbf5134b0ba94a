namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A formula-driven pack or handler whose script run the formula editor waits for.
    /// </summary>
    public interface IFormulaGettable
    {
        bool isRunFinish { get; set; }
    }
}
