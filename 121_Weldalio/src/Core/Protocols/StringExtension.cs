/*
 * A null or empty push value counts as carrying no update.
 */
namespace Weldalio.Core.Protocols
{
    public static class StringExtension
    {
        public static bool IsPushNoUpdate(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
