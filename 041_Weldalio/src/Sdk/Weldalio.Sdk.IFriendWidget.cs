/*
 * Readable and settable link to another ModuleModel.Widget.
 */
namespace Weldalio.Sdk
{
    public interface IFriendWidget
    {
        ModuleModel.Widget FriendWidget { set; get; }
    }
}
