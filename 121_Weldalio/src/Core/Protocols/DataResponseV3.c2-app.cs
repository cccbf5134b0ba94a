namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The reply text that the order-level parsers read: each data segment of the pack carries its
    /// byte count in front (as AsStringList reads them), and the texts follow one another.
    /// </summary>
    public partial class DataResponseV3
    {
        public string AsStringByLength()
        {
            return string.Concat(this.AsStringList(WeldalioHelper.GbkEncoding));
        }
    }
}
