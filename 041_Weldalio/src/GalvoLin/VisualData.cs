/*
 * Holds a value of type T with an IsBad flag that is set separately from it.
 */
namespace GalvoLin
{
    public class VisualData<T>
    {
        public bool IsBad { get; set; }
        public T Value { get; set; }
    }
}
