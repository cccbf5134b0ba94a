/*
 * Single-method contract that sets the favorite board type by its string name.
 */
namespace Weldalio.Sdk
{
    public interface IFavoriteSchemeSettable
    {
        void SetFavoriteBoardType(string type);
    }
}
