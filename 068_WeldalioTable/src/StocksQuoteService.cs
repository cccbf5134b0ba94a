/*
 * Sets up a quote table on TableBusinessBase. The constructor stores sort order and field, an
 * optional head scheme service, the grid identity, a context menu built from the config string,
 * and header menu support. SetZeroIndexText then builds OrderPanel holding one left-docked text
 * line.
 */
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Table
{
    public class StocksQuoteService : TableBusinessBase
    {
        public StocksQuoteService(TableGridIdentity headerSchemeIdentity, Field sortField, SortOrder sortOrder, string contextMenuConfig = "", bool enableHeaderMenu = true,IHeadSchemeInterface headScheme=null)
        {
            SortOrder = sortOrder;
            SortField = sortField;

            // When null is passed, HeadSchemeService is left as the base class set it.
            if (headScheme!=null)
            {
                HeadSchemeService = headScheme;
            }

            SetGridIdentity(headerSchemeIdentity, false);

            var commonQuoteMenus = new CommonQuoteMenus(contextMenuConfig);
            SetMenuBussiness(commonQuoteMenus);

            HeaderSupportsSetting = enableHeaderMenu;
            if (enableHeaderMenu)
            {
                // HeaderSwitchMenus is assigned only when the header menu is enabled.
                HeaderSwitchMenus = new HeaderSwitchMenus(false);
            }
        }


        public void SetZeroIndexText(string text)
        {
            // Each call creates a new panel, replacing any earlier one rather than adding to it.
            OrderPanel = new DockPanel() { LastChildFill = false };
            var zeroIndexLine = new TextBlock()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Text = text.GetCurrentLanguageText(false, false)
            };

            zeroIndexLine.SetFontSizeKey(FontKeys.Smaller);
            zeroIndexLine.SetForegroundKey(BrushKeys.C2);
            DockPanel.SetDock(zeroIndexLine, Dock.Left);
            OrderPanel.Children.Add(zeroIndexLine);
        }

    }
}
