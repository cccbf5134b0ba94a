/*
 * Renders one custom period as a row with its name, trimmed with an ellipsis at 80 pixels, and a
 * delete icon docked to the right. The icon appears only while the pointer is over the row.
 * Pressing it opens a confirmation dialog. On OK the row and its ListBoxItem collapse, the period
 * goes to the enclosing CustomPeriodLeftModule's Remove, and selection moves to the first visible
 * item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;

namespace Weldalio.CompositeControl
{
    public class CustomPeriodLeftModuleItem : UserControl
    {
        private Period _period;
        public TextBlock PeiodName = new TextBlock() { TextTrimming = TextTrimming.CharacterEllipsis,Width =80,Padding = new Thickness(3,0,3,0)};

        /// <summary>
        /// Starts collapsed; isHover shows or hides it.
        /// </summary>
        private Label btn_dele = new Label() { Visibility = Visibility.Collapsed, BorderThickness = ThickNessHelper.zero,Margin = new Thickness(5,0,3,0),ToolTip = "删除",Width = 14,Background = Brushes.Transparent};
        public DockPanel MainPanel = new DockPanel() { LastChildFill = false };
        private WeldalioIcon deleimage = new WeldalioIcon("DrawingGroup.Delete");
        public CustomPeriodLeftModuleItem(Period period)
        {
            _period = period;
            Padding = new Thickness(3);
            MainPanel.SetBackgroundKey(BrushKeys.Transparent);

            MainPanel.Children.Add(btn_dele);
            DockPanel.SetDock(btn_dele, Dock.Right);

            PeiodName.Text = period.name ;
            PeiodName.SetForegroundKey(BrushKeys.C2);
            MainPanel.Children.Add(PeiodName);
            btn_dele.Content = deleimage;
            // A tunnelling preview event, so the dialog opens before the ListBoxItem's own
            // mouse-down handling runs.
            btn_dele.PreviewMouseLeftButtonDown += delegate
            {
                var ev = Helpers.GetNearestParentWithType<ListBoxItem>(this);
                var win = WeldalioWindow.GetParentWindow(this);
                IsRemoveBlockTip(win);
            };
            MainPanel.MouseEnter += delegate
            {
                isHover = true;
            };
            MainPanel.MouseLeave += delegate
            {
                isHover = false;
            };
            Content = MainPanel;
        }
        /// <summary>
        /// Write-only: true shows the delete button and false hides it.
        /// </summary>
        public bool isHover
        {
            set
            {
                if (value)
                {
                    btn_dele.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_dele.Visibility = Visibility.Collapsed;
                }
            }
        }
        public void IsRemoveBlockTip(WeldalioWindow parentWindow)
        {
              // Only a StandardDialogResult.OK answer goes on to delete; any other result leaves
              // the row untouched.
              StandardDialogResult result = DialogWindowShow.Show("确认删除\"" + PeiodName.Text + "\"周期?", "删除周期", "确认删除", "取消",parentWindow);
            if (result ==  StandardDialogResult.OK)
            {
                ListBoxItem listBoxItem = Helpers.GetNearestParentWithType<ListBoxItem>(this);
                if (listBoxItem != null)
                {
                    // Items are collapsed rather than removed from list_box, so the remaining
                    // items keep their positions until ReSetlistbox rebuilds the list.
                    listBoxItem.Visibility = Visibility.Collapsed;
                }
                Visibility = Visibility.Collapsed;
                var tree_view = Helpers.GetNearestParentWithType<CustomPeriodLeftModule>(this);
                if (tree_view != null)
                {
                    // The period is read from the ListBoxItem's content, which is this control.
                    tree_view.Remove((listBoxItem.Content as CustomPeriodLeftModuleItem).period);
                    // Selects the first item reporting IsVisible and stops; the trailing add entry
                    // is a candidate when no period row remains.
                    foreach (ListBoxItem item in tree_view.list_box.Items)
                    {
                        if (item.IsVisible)
                        {
                            item.IsSelected = true;
                            return;
                        }
                    }
                }
            }
        }
        public Period period
        {
            get
            {
                return _period;
            }
        }
    }
}
