namespace Weldalio.Sdk
{
    /// <summary>
    /// `value.As&lt;T&gt;()`: the value taken as T, the cast that the chart cells (108 ChartCoupleView) and the
    /// sticky notes (StickyNoteHelper) write in this form. Written from those callers: a value of another type
    /// throws InvalidCastException, as a cast does.
    /// </summary>
    public static class ObjectExtension
    {
        public static T As<T>(this object value)
        {
            return (T)value;
        }
    }
}
