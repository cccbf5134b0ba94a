/*
 * Declares DataHeader, a string constant equal to its own name.
 */
namespace Weldalio.Widgets.Templates
{
    public class GroupType
    {
        public const string DataHeader = nameof(DataHeader);
    }
}
