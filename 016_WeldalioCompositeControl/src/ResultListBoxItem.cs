/*
 * Builds a fixed-size list row showing a code and a name, with a delete icon docked at the right.
 * The Security, name and index it was built from are kept in public fields for the owning list to
 * read.
 */
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.Core;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    public class ResultListBoxItem : ListBoxItem
    {
        public Security security;
        public string _name = "";

        public int index = -1;

        WeldalioIcon delimage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");

        /// <summary>
        /// No click handling is attached here; any removal must be wired through this public field.
        /// </summary>
        public Label btn_delete = new Label();

        TextBlock tb = new TextBlock();

        public ResultListBoxItem(string code, Security se, string name, int ind)
            : base()
        {
            tb.Text = code + "  " + name;
            security = se;
            index = ind;
            _name = name;
            tb.SetForegroundKey(BrushKeys.C2);
            DockPanel rowPanel = new DockPanel();
            rowPanel.Children.Add(tb);
            rowPanel.ToolTip = tb.Text;
            // Text wider than 180 is clipped with no trimming, so the row's tooltip carries the
            // full code and name.
            tb.MaxWidth = 180;

            btn_delete.Content = delimage;
            btn_delete.Height = 16;
            btn_delete.Width = 16;

            rowPanel.Children.Add(btn_delete);

            DockPanel.SetDock(tb, Dock.Left);
            DockPanel.SetDock(btn_delete, Dock.Right);

            rowPanel.Width = 195;
            rowPanel.Height = 22;
            rowPanel.LastChildFill = false;

            // Content 設定 
            this.Content = rowPanel;
        }
    }
}
