namespace Weldalio.DataVisualization.Interface
{
    public interface IFormulaGettable
    {
    }
}
