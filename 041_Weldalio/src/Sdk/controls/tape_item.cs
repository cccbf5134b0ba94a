/*
 * Draws one row of the tape customisation list: the module's icon and name on the left, and on the
 * right an add/remove toggle plus a settings icon shown only for custom modules. Clicking the
 * toggle flips the row's visibility, swaps the icon, writes the new state into the moduleinfo held
 * in Tag and raises module_add_or_del. The settings icon opens a modal SetBoardDataControl window
 * and raises module_custom_changed when it closes with true. Through IDragMoveAble the row
 * supplies a lookalike copy for dragging and can be locked in place.
 */
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    public class tape_item : UserControl,IDragMoveAble
    {
        DockPanel main_panel = new DockPanel() { LastChildFill = false };
        WeldalioIcon image_btn_normal_add = new WeldalioIcon("DrawingGroup.BlueCircleAdd", "Brush.ImageBlue", "WeldalioIcon.MouseOver.Fill");
        WeldalioIcon image_btn_normal_del = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");
        WeldalioIcon image_btn_setting = new WeldalioIcon("DrawingGroup.Settings");
        WeldalioIcon image_btn_drag = new WeldalioIcon("DrawingGroup.Drag");

        WeldalioWindow set_window;
        public string name;
        TapeType ItemType = TapeType.MyNew;
        Cursor OldCursor;

        /// <summary>
        /// Only is_can_draged has an initializer; is_visible and is_Custom are set from the
        /// constructor arguments. is_visible follows the toggle and is reused when a drag copy is
        /// built.
        /// </summary>
        bool is_visible,is_Custom,is_can_draged = true;
        public tape_item(string name, bool visible,bool is_custom, TapeType type)
        {
            Border border = new Border();
            // Visible rows show the remove icon, hidden rows the add icon.
            border.Child = visible ? image_btn_normal_del : image_btn_normal_add;
            border.Height = 14;
            border.Width = 14;
            main_panel.Margin = new Thickness(8, 2, 5, 2);
            this.ItemType = type;

            Border b = new Border();
            b.Child = GetSelfImage(type);
            main_panel.Children.Add(b);

            image_btn_setting.Width = 12;
            image_btn_setting.Visibility = is_custom ? Visibility.Visible : Visibility.Collapsed;
            image_btn_setting.Margin = new Thickness(0, 0, 6, 0);
            image_btn_setting.MouseLeftButtonDown += (sender, e) =>
            {
                ShowSetDialog();
            };

            main_panel.Children.Add(border);
            main_panel.Children.Add(image_btn_setting);
            main_panel.Children.Add(new Label() { Content = name,Padding=new Thickness(6,0,0,0),MaxWidth=80});
            image_btn_drag.Width = 16;

            // The toggle border, added first among the right-docked children, sits at the far
            // right with the settings icon to its left; the type icon and name label take the
            // default left dock.
            DockPanel.SetDock(border, Dock.Right);
            DockPanel.SetDock(image_btn_setting, Dock.Right);

            this.is_visible = visible;
            this.is_Custom = is_custom;
            border.MouseLeftButtonDown += (sender, e) =>
            {
                is_visible = !is_visible;
                border.Child = is_visible ? image_btn_normal_del : image_btn_normal_add;
                // The new state is written back and announced only when Tag holds a moduleinfo;
                // otherwise just the icon changes.
                if (this.Tag != null && (this.Tag is Misc.moduleinfo))
                {
                    (this.Tag as Misc.moduleinfo).isVisible = is_visible;
                    if (module_add_or_del != null)
                    {
                        module_add_or_del(this, new EventArgs());
                    }
                }
                // Marks the press handled so it does not bubble on to handlers on the row or its
                // ancestors.
                e.Handled = true;
            };

            // The row shows the hand cursor, but over the toggle and the settings icon the cursor
            // returns to the one the control had at construction; leaving either icon brings back
            // the hand.
            OldCursor = this.Cursor;
            border.MouseEnter += (sender, e) =>
            {
                this.Cursor = OldCursor;
            };
            border.MouseLeave += (sender, e) =>
            {
                this.Cursor = WeldalioCours.Hand;
            };
            image_btn_setting.MouseEnter += (sender, e) =>
            {
                this.Cursor = OldCursor;
            };
            image_btn_setting.MouseLeave += (sender, e) =>
            {
                this.Cursor = WeldalioCours.Hand;
            };
            this.Cursor = WeldalioCours.Hand;
            this.name = name;
            this.Content = main_panel;
            this.Background = Brushes.Transparent;
            this.IsVisibleChanged += (sender, e) =>
            {
            };
        }
        private void ShowSetDialog()
        {
            set_window = new WeldalioWindow(false, false)
            {
                Height = 527,
                Width = 412,
                Title = "盘口数据设置",
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = System.Windows.ResizeMode.NoResize
            };
            SetBoardDataControl content = new SetBoardDataControl(set_window);
            set_window.Content = content;
            set_window.SizeToContent = SizeToContent.WidthAndHeight;
            set_window.EnableEscapeQuit();
            // Once loaded, the title text is set, minimize and maximize are hidden, and
            // double-clicks on the caption bar are swallowed.
            set_window.Loaded += (sender1, e1) =>
            {
                set_window.SetTitleContent("自定义盘口数据");
                set_window.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
                set_window.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                set_window.CaptionBar.PreviewMouseDoubleClick += (sender, e) =>
                {
                    e.Handled = true;
                };
            };
            // Blocks until the window closes; only a true result counts as a change to announce.
            var ret = set_window.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                //通知刷新
                if (module_custom_changed != null)
                {
                    module_custom_changed(this, new EventArgs());
                }
            }
        }
        public event EventHandler module_add_or_del;
        public event EventHandler module_custom_changed;


        #region 接口实现-IDragMoveAble

        public System.Windows.FrameworkElement DragControl
        {
            get
            {
                // Built from the constructor values and the current toggle state, sized to the
                // row's rendered size; the copy has no Tag and no event handlers, so it only
                // mirrors the row's look.
                return new tape_item(name, is_visible, is_Custom, ItemType) { Width = this.ActualWidth, Height = this.ActualHeight };
            }
        }

        public bool dragable
        {
            get
            {
                return is_can_draged;
            }
            set
            {
                // false also disables the whole control, so its toggle and settings icon stop
                // reacting as well.
                IsEnabled = value;
                is_can_draged = value;
            }
        }

        #endregion


        /// <summary>
        /// One icon per TapeType, matching the key mapping in TapeDiyControl.GetTapeType; MyNew and
        /// any other value get the MyNew drawing.
        /// </summary>
        private WeldalioIcon GetSelfImage(TapeType type)
        {
            switch (type)
            {
                case TapeType.PanKouData:
                    return new WeldalioIcon("DrawingGroup.PanKouData");
                case TapeType.BuyQueue:
                    return new WeldalioIcon("DrawingGroup.BuyQueue");
                case TapeType.Mingxi:
                    return new WeldalioIcon("DrawingGroup.Mingxi");
                case TapeType.ChouMa:
                    return new WeldalioIcon("DrawingGroup.ChouMa");
                case TapeType.CaiWu:
                    return new WeldalioIcon("DrawingGroup.CaiWu");
                case TapeType.Zijing:
                    return new WeldalioIcon("DrawingGroup.ZiJing");
                default:
                    return new WeldalioIcon("DrawingGroup.MyNew");
            }
        }
    }
}
