using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    // The grid's own layout, which its constructor shows (this.Child = CreateDefaultLayout()): the
    // base Widget's gives null, so the grid showed nothing. The body of its B2B copy (034 IntradeGridWidget.Headers).
    public partial class SecurityGridWidget
    {
        /// <summary>
        /// The grid's root panel (its scroll bar and data grid, filled by the constructor) in a control with the
        /// default font settings.
        /// </summary>
        public new UserControl CreateDefaultLayout()
        {
            UserControl userControl = new UserControl();
            userControl.SetDefaultFontConfig();
            userControl.Content = root_layout_panel;
            return userControl;
        }
    }
}
