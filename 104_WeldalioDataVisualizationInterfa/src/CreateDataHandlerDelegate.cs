/*
 * A parameterless delegate that returns an untyped object, which callers must cast.
 */
namespace Weldalio.DataVisualization.Interface
{
    public delegate object CreateDataHandlerDelegate();
}
