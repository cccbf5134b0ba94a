/*
 * Chooses whether name-column event binding includes mouse-over handling or leaves it out.
 */
namespace Weldalio.Sdk
{
    public enum NameColumnBindEventHandleType
    {
        All,
        NoMouseOver,
    }
}
