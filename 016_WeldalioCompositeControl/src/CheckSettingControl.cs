/*
 * Stacks the marking options top to bottom in a DockPanel: the number picker, a separator, the
 * colour picker, another separator, a sticky-note entry label, a third separator and a recover
 * entry label. The two entry labels sit in Borders tagged with a check_info of their own type.
 * Both share hover handlers that swap the text brush. IsShowNumPanel lets a host hide the number
 * picker.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;

namespace Weldalio.CompositeControl
{
    public partial class CheckSettingControl:  UserControl, ISetShowNumPanel
    {
        
        List<Core.Security> m_control_list = new List<Core.Security>();
        public CheckSettingNumberControl number_check;
        public CheckSettingColorControl color_check;
        public CheckSettingControl()
        {
            DockPanel dp = new DockPanel();
            // LastChildFill is off so the final entry keeps its own 68-pixel width instead of
            // stretching over the remaining space.
            dp.LastChildFill = false;
            Content = dp;

            number_check = new CheckSettingNumberControl();
            dp.Children.Add(number_check);
            DockPanel.SetDock(number_check, Dock.Top);
            // Each separator is a plain 100-pixel-wide, one-pixel-high Border painted with the F1
            // brush.
            Border b = new Border(){Height=1,Width=100,HorizontalAlignment=HorizontalAlignment.Center};
            dp.Children.Add(b);
            DockPanel.SetDock(b, Dock.Top);
            b.SetBackgroundKey(BrushKeys.F1);

            color_check = new CheckSettingColorControl();
            dp.Children.Add(color_check);
            DockPanel.SetDock(color_check, Dock.Top);
           Border b2= new Border() { Height = 1, Width = 100, HorizontalAlignment = HorizontalAlignment.Center };
            dp.Children.Add(b2);
            DockPanel.SetDock(b2, Dock.Top);
            b2.SetBackgroundKey(BrushKeys.F1);

            Border l3 = make_StickyNote_label();//便签模式入口
            dp.Children.Add(l3);
            DockPanel.SetDock(l3, Dock.Top);
            Border b3 = new Border() { Height = 1, Width = 100, HorizontalAlignment = HorizontalAlignment.Center };
            dp.Children.Add(b3);
            DockPanel.SetDock(b3, Dock.Top);
            b3.SetBackgroundKey(BrushKeys.F1);

            Border l1 = make_recover_label();
            dp.Children.Add(l1);
            DockPanel.SetDock(l1, Dock.Top);
        }
        private Border make_recover_label()
        {
            // Only m_type is set and m_index keeps its default, so the tag identifies the recover
            // entry rather than a numbered choice.
            check_info item = new check_info(){m_type = check_type.recover_type};
                Border BgCorner = new Border()
                {
                    Tag = item
                };
            // The label gets the same check_info as its Border, so a handler holding either
            // element can read the entry type.
            Label Text_lebel = controls_helper.CreateResourceLabel("SecurityGrid.CancelMark", 0, ThickNessHelper.zero, HorizontalAlignment.Left);
            Text_lebel.MouseEnter += Text_lebel_MouseEnter;
            Text_lebel.MouseLeave += Text_lebel_MouseLeave;
    
            BgCorner.SetValue(System.Windows.Controls.Border.CornerRadiusProperty, new CornerRadius(2));
            BgCorner.Child = Text_lebel;
            Text_lebel.Tag = item;
            // The 68-pixel width and vertical margins of 8 match the sticky-note entry built by
            // make_StickyNote_label.
            BgCorner.Margin = new Thickness(0, 8, 0, 8);
            //画笔和画笔底色
            BgCorner.SetBorderBrushKey(BrushKeys.L2);
            BgCorner.Width = 68;
            return BgCorner;
        }

        /// <summary>
        /// Returns the text to the C2 brush that Text_lebel_MouseEnter replaced with C1.
        /// </summary>
        private void Text_lebel_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).SetForegroundKey(BrushKeys.C2);
        }

        /// <summary>
        /// Built the same way as make_recover_label, differing only in the check_info type and the
        /// resource text key.
        /// </summary>
        private Border make_StickyNote_label()
        {
            check_info item = new check_info() { m_type = check_type.StickyNote_Type };
            Border BgCorner = new Border()
            {
                Tag = item
            };
            Label Text_lebel = controls_helper.CreateResourceLabel("SecurityGrid.MarkText", 0, ThickNessHelper.zero, HorizontalAlignment.Left);
            Text_lebel.MouseEnter  += Text_lebel_MouseEnter;
            Text_lebel.MouseLeave += Text_lebel_MouseLeave;

            BgCorner.SetValue(System.Windows.Controls.Border.CornerRadiusProperty, new CornerRadius(2));
            BgCorner.Child = Text_lebel;
            Text_lebel.Tag = item;
            BgCorner.Margin = new Thickness(0, 8, 0, 8);
            //画笔和画笔底色
            BgCorner.SetBorderBrushKey(BrushKeys.L2);
            BgCorner.Width = 68;
            return BgCorner;
        }

        private void Text_lebel_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Label)sender).SetForegroundKey( BrushKeys.C1);
        }

        /// <summary>
        /// Setting false collapses the number picker. Setting true only stores the flag and leaves
        /// the picker's visibility as it was.
        /// </summary>
        public bool IsShowNumPanel
        {
            get
            {
                return _IsShowNumPanel;
            }
            set 
            {
                _IsShowNumPanel = value;
                if (!_IsShowNumPanel)
                {
                    number_check.Visibility = Visibility.Collapsed;
                }
            }
        }
        private bool _IsShowNumPanel;
    }
}
