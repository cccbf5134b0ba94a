namespace Weldalio.Context
{
    /// <summary>
    /// Holds the name of a color resource, not a color value.
    /// </summary>
    public class ColorMark
    {
        public ColorMark(string colorResource) 
        {
            this.ColorResource = colorResource;
        }
        public string ColorResource { get; }
    }

    /// <summary>
    /// An immutable integer tag.
    /// </summary>
    public class NumberMark
    {
        /// <summary>
        /// No number mark: -1, as the mark resources read it.
        /// </summary>
        public static readonly NumberMark InvalidMark = new NumberMark(-1);

        public NumberMark(int value)
        {
            this.Value = value;
        }
        public int Value { get; }
    }

}
