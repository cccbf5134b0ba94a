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
        public NumberMark(int value)
        {
            this.Value = value;
        }
        public int Value { get; }
    }

}
