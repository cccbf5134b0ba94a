/*
 * Declares an internal delegate that takes head_scheme_selected_change_EventArgs and returns
 * nothing.
 */
namespace Module.SecurityGrid
{
    internal delegate void BoadTypeChangedHandler(head_scheme_selected_change_EventArgs args);
}
