namespace Weldalio.UI
{
    /// <summary>
    /// Defines a generic range of any objects.
    /// </summary>
    /// <typeparam name="T">range value type.</typeparam>
    /// <since>version17.0</since>
    public interface IValueRange<T>
    {
        /// <summary>
        /// Start and End are both settable; nothing here requires Start to come before End.
        /// </summary>
        T Start { get; set; }
        T End { get; set; }
    }
}
