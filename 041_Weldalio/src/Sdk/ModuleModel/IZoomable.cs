/*
 * Zooms in or out given a cross-line flag and a selected date string, or resets the zoom.
 */
using System;
namespace Weldalio.Sdk.ModuleModel
{
    public interface IZoomable
    {
        void zoom_in(bool menu_is_show_cross_line, String sel_date);

        void zoom_out(bool menu_is_show_cross_line, String sel_date);

        void zoom_reset();
    }

}
