namespace Weldalio.DataVisualization.Interface
{
    public interface IFloatElementMask
    {
    }
}
