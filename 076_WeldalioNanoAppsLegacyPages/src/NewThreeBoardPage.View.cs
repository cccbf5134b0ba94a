using System.Windows.Input;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The new three board page's view, which its constructor's InitializeComponent builds and no file
    /// held: the page is the claw-entry tab strip of its page name, whose tabs make their content when
    /// first chosen.
    /// </summary>
    public partial class NewThreeBoardPage
    {
        private void InitializeComponent()
        {
            ClawPageName = PageNames.NewThreeBoardPage;
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            Content = MainTab;
            InitLayout();
        }

        /// <summary>
        /// The claw page's key handler, which the page subscribes: Ctrl+Tab
        /// selects the tab strip's next tab and Ctrl+Shift+Tab its previous one, seen here before a
        /// focused grid takes the Tab key.
        /// </summary>
        private void ClawBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Tab || (Keyboard.Modifiers & ModifierKeys.Control) == 0 || MainTab == null || MainTab.Items.Count == 0)
                return;
            int step = (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? -1 : 1;
            MainTab.SelectedIndex = (MainTab.SelectedIndex + step + MainTab.Items.Count) % MainTab.Items.Count;
            e.Handled = true;
        }
    }
}
