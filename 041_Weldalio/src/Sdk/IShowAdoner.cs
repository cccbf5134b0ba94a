/*
 * Lets callers show or hide an implementer's adorner on demand.
 */
namespace Weldalio.Sdk
{
    public interface IShowAdoner
    {
        void ShowAdorner();

        void HideAdorner();
    }
}
