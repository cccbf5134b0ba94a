namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The keyboard assistant results a layout takes.
    /// </summary>
    public partial class WidgetLayout
    {
        /// <summary>
        /// Lets the page switch to the tab that fits the keyboard assistant result; returns
        /// whether it switched.
        /// </summary>
        public virtual bool change_page_show_tab(KeyboardElfResultCastArgs args)
        {
            return this is IChangePageShowTab page && page.ChangePageShowTab(args);
        }
    }
}
