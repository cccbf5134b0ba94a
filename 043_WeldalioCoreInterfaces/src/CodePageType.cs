namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// Text encodings that settings files are read in.
    /// </summary>
    public enum CodePageType
    {
        Gbk,
    }

    public static class CodePageTypeExtension
    {
        /// <summary>
        /// The Windows code page number of the encoding (GBK is 936).
        /// </summary>
        public static int ToCodePage(this CodePageType type)
        {
            switch (type)
            {
                case CodePageType.Gbk:
                    return 936;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
