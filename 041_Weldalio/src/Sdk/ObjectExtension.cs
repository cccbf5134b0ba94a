namespace Weldalio.Sdk
{
    /// <summary>
    /// `value.As&lt;T&gt;()`: the value taken as T, the cast that the chart cells (108 ChartCoupleView) and the
    /// sticky notes (StickyNoteHelper) write in this form. A value of another type
    /// throws InvalidCastException, as a cast does.
    /// </summary>
    public static class ObjectExtension
    {
        public static T As<T>(this object value)
        {
            return (T)value;
        }

        /// <summary>
        /// `value.ApplyAction(p => ...)`: runs the action on the value and hands the value back, the fluent form 108's GDR
        /// width widget sets its text blocks up in.
        /// </summary>
        public static T ApplyAction<T>(this T value, System.Action<T> action)
        {
            action(value);
            return value;
        }
    }
}
