using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// One row of a WeldalioExpander (108 FuncEditor's indicator lists): the indicator's name
    /// ("(草稿)" after a draft's) and, in the user's list, an edit icon shown while the row is
    /// hovered (never on a pack from the indicator market).
    /// 063's ExpanderItem is the newer form.
    /// </summary>
    public class WeldalioExpanderItem : UserControl
    {
        public bool IsMainPack;
        public bool IsDiyPack;
        public bool IsDeleted;
        public bool IsFromIndexMarket;
        public string _pack_name;
        public string _show_name;
        public WeldalioExpanderType _ExpanderType;
        public Label DelLab = new Label { VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero, Margin = new Thickness(0, 0, 12, 0), Visibility = Visibility.Collapsed };
        public RoutedEventHandler ImageClickHandler;
        public RoutedEventHandler ItemDeleteHandler;
        private readonly TextBlock name_block;
        private bool _IsTxt;

        public bool IsTxt
        {
            get { return _IsTxt; }
            set
            {
                if (value && !_IsTxt)
                    name_block.Text += "(草稿)";
                _IsTxt = value;
            }
        }

        public WeldalioExpanderItem(string pack_name, string show_name, bool is_system, bool is_main, WeldalioExpanderType type)
        {
            IsDiyPack = !is_system;
            IsMainPack = is_main;
            _ExpanderType = type;
            _pack_name = pack_name;
            _show_name = string.IsNullOrEmpty(show_name) ? pack_name : show_name;
            Height = 22;
            VerticalAlignment = VerticalAlignment.Center;
            name_block = new TextBlock { Text = _show_name, Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            name_block.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            var row = new DockPanel { Width = 215, LastChildFill = false };
            DockPanel.SetDock(name_block, Dock.Left);
            row.Children.Add(name_block);
            if (type == WeldalioExpanderType.DIY)
            {
                DelLab.Content = new WeldalioIcon("DrawingGroup.Edit");
                DockPanel.SetDock(DelLab, Dock.Right);
                row.Children.Add(DelLab);
                MouseEnter += (s, e) => DelLab.Visibility = IsFromIndexMarket ? Visibility.Collapsed : Visibility.Visible;
                MouseLeave += (s, e) => DelLab.Visibility = Visibility.Collapsed;
            }
            DelLab.PreviewMouseLeftButtonDown += (s, e) =>
            {
                ImageClickHandler?.Invoke(this, e);
                e.Handled = true;
            };
            var border = new Border { Child = row, BorderThickness = new Thickness(0, 0, 0, 1) };
            border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            Content = border;
        }

        /// <summary>Asks the owning list to delete this row's indicator (it confirms and sets IsDeleted).</summary>
        public void ItemDelete()
        {
            ItemDeleteHandler?.Invoke(this, null);
        }
    }
}
