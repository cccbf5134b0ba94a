/*
 * Declares an empty public class with no members or behavior.
 */
namespace Weldalio.B2BSdk
{
    public class SdkPlaceholder
    {
    }
}
