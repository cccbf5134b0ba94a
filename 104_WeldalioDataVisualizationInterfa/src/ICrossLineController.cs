namespace Weldalio.DataVisualization.Interface
{
    public interface ICrossLineController
    {
    }
}
