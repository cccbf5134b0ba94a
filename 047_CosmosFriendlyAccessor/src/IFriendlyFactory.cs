/*
 * Hands out the data accessor and creates GUI elements by name.
 */
namespace Cosmos.FriendlyAccessor
{
    public interface IFriendlyFactory
    {
        IFriendlyData GetFriendlyData();
        IFriendlyGui CreateGuiElement(string guiName);
    }
}
