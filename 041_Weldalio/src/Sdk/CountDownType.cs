/*
 * Groups three plain int codes, 0 through 2, for count-down sizes.
 */
namespace Weldalio.Sdk
{
    public class CountDownType
    {
        public const int Small = 0;
        public const int Middle = 1;
        public const int Big = 2;
    }
}
