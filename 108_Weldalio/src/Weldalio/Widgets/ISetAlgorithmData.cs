/*
 * Receives a value of type T through a single setter.
 */
namespace Weldalio.Widgets
{
    public interface ISetAlgorithmData<T>
    {
        void SetalgorithmData(T data);
    }
}
