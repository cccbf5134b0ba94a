/*
 * Builds the title strip of the block stock manager: a caption label on the left and an import
 * button and an add button grouped on the right. No click handlers are attached here; the owner
 * reaches the buttons through the public importButton field and the AddButton property to wire
 * them up.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Controls.Basic;
using Application = System.Windows.Application;
using WeldalioSetting = Weldalio.Sdk;
namespace Module.BlockStockSetPanel
{
    internal class BlockStockManagerTitleBar : UserControl
    {
        private DockPanel MainPanel = new DockPanel() { LastChildFill = false };
        
        public Button importButton;
        private Button addStockButton = new Button() { Height = 20, Width = 40, Margin = new Thickness(6,0, 0, 0) , ToolTip = "添加板块股" };

        public BlockStockManagerTitleBar()
        {
            Label MyselfStockLabel = new Label() { Content = "已添加板块股", Margin = WeldalioSetting.ThickNessHelper.zero };
            MyselfStockLabel.SetForegroundKey(WeldalioSetting.BrushKeys.Text);
            importButton =  CreateImportButton();
            addStockButton.SetFontSizeKey("7");

            DockPanel _p = new DockPanel() { LastChildFill = false };
            _p.Children.Add(addStockButton);
            _p.Children.Add(importButton);
            // Both buttons dock Right in a panel that does not fill its last child, so the first
            // one added, the add button, sits rightmost and import sits to its left; the add
            // button's 6-pixel left margin is the gap between them.
            DockPanel.SetDock(addStockButton, Dock.Right);
            DockPanel.SetDock(importButton, Dock.Right);

            MainPanel.Children.Add(MyselfStockLabel);
            MainPanel.Children.Add(_p);
            DockPanel.SetDock(_p, Dock.Right);
            DockPanel.SetDock(MyselfStockLabel, Dock.Left);

            addStockButton.Content = "添加";
            this.Content = MainPanel;
        }

        public Button AddButton
        {
            get
            {
                return this.addStockButton;
            }
        }

        public Button CreateImportButton()
        {
            var ret = new Button() { Content = "导入", Height = 20, Width = 40 , ToolTip = "导入板块股" };
            ret.SetFontSizeKey("7");
            ret.Visibility = Visibility.Visible;
            ret.Margin = WeldalioSetting.ThickNessHelper.zero;
            return ret;
        }
    }
}
