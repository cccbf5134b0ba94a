namespace Weldalio.DataVisualization.Interface
{
    public interface IPack
    {
    }
}
