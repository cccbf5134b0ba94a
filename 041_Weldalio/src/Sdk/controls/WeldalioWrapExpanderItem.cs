using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// One indicator tile of a WeldalioWrapExpander (108 IndexManager's lists): its name, an
    /// add/remove icon shown on hover, a left edge coloured for the main or the sub chart. A
    /// formula (txt) tile shows an edit icon, half faded, and its icon click runs the edit handler.
    /// 063's WrapExpanderItem is the newer form.
    /// </summary>
    public class WeldalioWrapExpanderItem : UserControl, IDragMoveAble
    {
        private readonly WeldalioIcon delimage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");
        private readonly WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
        public Label ImgLab = new Label { Margin = new Thickness(0, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero, Visibility = Visibility.Hidden };
        private readonly Border br;
        private readonly RoutedEventHandler edit_handler;
        private readonly RoutedEventHandler doubleclick_handler;
        private bool _IsMinsImge;
        private bool is_can_draged = true;

        public string _pack_name;
        public string _show_name;
        public WeldalioExpanderType _ExpanderType;
        public bool IsMainPack { get; set; }
        public bool IsDiyPack { get; set; }
        public bool IsPythonPack { get; set; }
        public bool IsTxt { get; private set; }
        public bool IsDeleted { get; set; }
        public bool IsFromIndexMarket { get; set; }
        public RoutedEventHandler ImageClickHandler;
        public RoutedEventHandler ItemDeleteHandler;

        /// <summary>
        /// Marked (minus icon): the pack is on a chart. Outside the chart lists a marked tile is
        /// hidden, as the pending list shows only what no chart holds.
        /// </summary>
        public bool IsMinsImge
        {
            get { return _IsMinsImge; }
            set
            {
                _IsMinsImge = value;
                if (IsTxt)
                    return;
                ImgLab.Content = value ? delimage : addimage;
                if (_ExpanderType != WeldalioExpanderType.系统预置)
                    Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public WeldalioWrapExpanderItem(string show_name, string pack_name, bool is_system, bool is_main, bool is_python, bool is_txt, bool is_from_index_market, WeldalioExpanderType type,
            RoutedEventHandler handler, RoutedEventHandler edit_handler, RoutedEventHandler delete_handler, RoutedEventHandler doubleclick_handler)
        {
            IsDiyPack = !is_system;
            IsMainPack = is_main;
            IsPythonPack = is_python;
            IsFromIndexMarket = is_from_index_market;
            IsTxt = is_txt;
            _ExpanderType = type;
            _pack_name = pack_name;
            // A tile without a shown name shows its pack name; "_nn_" stands for a space.
            _show_name = string.IsNullOrEmpty(show_name) ? pack_name : show_name;
            ImageClickHandler = handler;
            ItemDeleteHandler = delete_handler;
            this.edit_handler = edit_handler;
            this.doubleclick_handler = doubleclick_handler;
            VerticalAlignment = VerticalAlignment.Center;
            string text = _show_name?.Replace("_nn_", " ") ?? "";
            if (text.Length > 6)
                ToolTip = text;

            var name_block = new TextBlock { Text = text, Margin = new Thickness(8, 0, 0, 0), FontSize = 13, MaxWidth = 88, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
            name_block.SetForegroundKey(BrushKeys.C1);
            var panel = new DockPanel { Width = 112, LastChildFill = false };
            DockPanel.SetDock(ImgLab, Dock.Right);
            // A user's own pack in the pending list can be deleted (the expander asks first).
            if (IsDiyPack && type != WeldalioExpanderType.系统预置)
            {
                var del_lab = new Label { Content = new WeldalioIcon("DrawingGroup.Deleted"), VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
                DockPanel.SetDock(del_lab, Dock.Right);
                del_lab.PreviewMouseLeftButtonDown += (s, e) =>
                {
                    ItemDeleteHandler?.Invoke(this, e);
                    e.Handled = true;
                };
                panel.Children.Add(del_lab);
            }
            panel.Children.Add(ImgLab);
            panel.Children.Add(name_block);
            br = new Border { Child = panel, Margin = new Thickness(4, 5, 8, 5), Height = 32, CornerRadius = new CornerRadius(3), BorderThickness = new Thickness(3, 0, 0, 0) };
            br.SetBackgroundKey(BrushKeys.F3);
            br.BorderBrush = Theme.Brushes[is_main ? BrushKeys.DataRise : BrushKeys.Blue6];
            Content = br;
            if (IsTxt)
            {
                br.Opacity = 0.5;
                ImgLab.Content = new WeldalioIcon("DrawingGroup.Edit");
            }
            else
            {
                ImgLab.Content = addimage;
            }

            MouseEnter += (s, e) => ImgLab.Visibility = Visibility.Visible;
            MouseLeave += (s, e) => ImgLab.Visibility = Visibility.Hidden;
            ImgLab.PreviewMouseLeftButtonDown += OnImageClick;
            MouseDoubleClick += (s, e) =>
            {
                if (this.doubleclick_handler != null)
                {
                    this.doubleclick_handler(this, e);
                    e.Handled = true;
                }
            };
        }

        /// <summary>The icon adds or removes the tile's pack; on a formula tile it opens the editor.</summary>
        private void OnImageClick(object sender, MouseButtonEventArgs e)
        {
            var run = IsTxt && edit_handler != null ? edit_handler : ImageClickHandler;
            run?.Invoke(this, e);
            e.Handled = true;
        }

        public FrameworkElement DragControl
        {
            get
            {
                return new WeldalioWrapExpanderItem(_show_name, _pack_name, !IsDiyPack, IsMainPack, IsPythonPack, IsTxt, IsFromIndexMarket, _ExpanderType, null, null, null, null)
                {
                    Width = ActualWidth,
                    Height = ActualHeight
                };
            }
        }

        public bool dragable
        {
            get { return is_can_draged; }
            set
            {
                IsEnabled = value;
                is_can_draged = value;
            }
        }
    }
}
