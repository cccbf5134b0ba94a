/*
 * Declares a zoom-in check and a method that zooms into a Rect.
 */
using System.Windows;
namespace Weldalio.Sdk.ModuleModel
{
    public interface i_zoominable
    {
        bool is_can_zoom_in();

        void zoom_in(Rect rect);
    }
}
