namespace Product.B2B
{
    /// <summary>
    /// The emptiness tests the product's code calls on a string as if they were its own members (or by the class name).
    /// </summary>
    internal static class StringExtension
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static bool IsNotNullAndNotWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        public static bool IsNotNullAndNotEmpty(this string value) => !string.IsNullOrEmpty(value);
    }
}
