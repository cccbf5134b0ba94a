/*
 * Shows a 14-pixel themed icon next to a text label, recoloring both with one brush, and can
 * highlight them on hover, with a click toggling a sticky highlight. The constructor clones the
 * drawing group from the theme resource and paints every child with the given brush, or with the
 * static text brush when none is given. On Loaded the control registers once with
 * ThemeColorEventMananger, and it reloads the icon when the theme name has changed since the last
 * load. Theme change notifications arrive through ReceiveWeakEvent and also reload the icon.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 设置的标签，根据主题切换
    /// </summary>
    public class ThemeDraingImageLabel : DockPanel, IWeakEventListener, IThemeColorChangedInterface
    {
        System.Windows.Media.DrawingGroup drawing_group;
        string group_key;
        /// <summary>
        /// Toggled by each left click; while true, MouseLeave leaves the highlight in place.
        /// </summary>
        private bool is_check = false;
        /// <summary>
        /// Theme name seen at the last Loaded, used to detect a theme change while the control was
        /// unloaded.
        /// </summary>
        string color_profile_name;
        private bool isHasListion = false;
        DrawingImage drawing_image = new DrawingImage ();
        Image image = new Image () { Margin = new Thickness ( 5, 0, 0, 0) };
        TextBlock tb = new TextBlock ()
        {
            Margin = new Thickness ( 0, 0, 0, 0 ),
            Padding = ThickNessHelper.zero
        };
        public string label_text_key
        {
            set
            {
                tb.set_ui_text(value);
            }
        }
        /// <summary>
        /// 设置图文混合标签
        /// </summary>
        /// <param name="drawing_group_key">设置图标</param>
        /// <param name="ShowText">设置文字</param>
        /// <param name="brush">文字颜色</param>
        public ThemeDraingImageLabel (string drawing_group_key,string ShowText, Brush brush,bool IsHoverColorChange = true)
        {
            group_key = drawing_group_key;
            tb.Text = ShowText;
            image.Height = 14;
            image.Width = 14;
            Children.Add ( tb );
            Children.Add ( image );
            // The text is docked first, so the icon sits to its right with its 5-pixel left margin
            // as the gap.
            SetDock ( tb, Dock.Left );
            SetDock ( image, Dock.Left );
            //Hack:修改src属性，需要访问clip
            drawing_group = Theme.ResourceAs<System.Windows.Media.DrawingGroup> ( drawing_group_key ).Clone ();
            drawing_image.Drawing = drawing_group;
            //Hack:修改字体和边框的颜色，需要访问brush:
            if ( brush != null )
            {
                foreach ( var item in drawing_group.Children )
                {
                    ((GeometryDrawing)item).Brush = brush;
                }
                this.tb.Foreground = brush;
            } else
            {
                //非突显皮肤时图像的刷子
                foreach ( var item in drawing_group.Children )
                {
                    ((GeometryDrawing)item).Brush = QuickBrushes.StaticText;
                }
                this.tb.Foreground = QuickBrushes.StaticText;
            }
            image.Source = drawing_image;
            this.Loaded += new RoutedEventHandler ( this.OnThemeColorLoaded );

            if(IsHoverColorChange)
            {
                this.MouseEnter += (sender, e) =>
                {
                    // Works on a clone of the current drawing and swaps it in, leaving the
                    // previously shown group untouched; after the loop, Tag holds the original
                    // brush of the last child.
                    System.Windows.Media.DrawingGroup drawing_group = ((image.Source as DrawingImage).Drawing as DrawingGroup).Clone();
                    Brush highlight = Theme.ResourceAs<Brush>("Brush.ExtraHighLight");
                    foreach (var item in drawing_group.Children)
                    {
                        image.Tag = ((GeometryDrawing)item).Brush;
                        ((GeometryDrawing)item).Brush = highlight;
                    }

                    drawing_image.Drawing = drawing_group;
                    this.tb.Foreground = highlight;
                };
                this.MouseLeave += (sender, e) =>
                {
                    if (is_check)
                        return;
                    // Rebuilds the drawing with the constructor's brush, falling back to the
                    // static text brush, so leaving restores the resting colors unless a click has
                    // checked the label.
                    System.Windows.Media.DrawingGroup drawing_group = ((image.Source as DrawingImage).Drawing as DrawingGroup);
                    if (drawing_group != null)
                    {
                        System.Windows.Media.DrawingGroup d = drawing_group.Clone();
                        foreach (var item in d.Children)
                        {
                            ((GeometryDrawing)item).Brush = brush ?? QuickBrushes.StaticText;
                        }
                        drawing_image.Drawing = d;
                    }
                    this.tb.Foreground = brush ?? QuickBrushes.StaticText;
                };
                this.MouseLeftButtonDown += (sender, e) =>
                {
                    is_check = !is_check;
                };
            }
        }
        /// <summary>
        /// 获取 系统主题色发生变化的通知
        /// </summary>
        public void HandleThemeColorChanged ()
        {
            // Reloads the drawing group by key and shows it as stored in the resource, with no
            // clone or recoloring; any exception is swallowed and the current icon stays.
            try
            {
                //Hack:修改src属性，需要访问clip
                drawing_group = Theme.ResourceAs<System.Windows.Media.DrawingGroup> ( group_key );
                drawing_image.Drawing = drawing_group;
            } catch ( Exception )
            {
                // 如果里面包含label，label 中包含的内部类无法获取 chartSkin 的color，导致错误
            }
        }
        /// <summary>
        /// 热切换字体颜色 绑定到 Loaded 事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public void OnThemeColorLoaded ( object obj, EventArgs e )
        {
            // The first load only records the theme name, because color_profile_name starts null;
            // a later load refreshes the icon if Theme.LastThemeName differs from the recorded
            // name.
            if ( this.IsLoaded == true )
            {
                if ( color_profile_name != null && color_profile_name != "" && color_profile_name != Theme.LastThemeName )
                {
                    HandleThemeColorChanged ();
                }
                color_profile_name = Theme.LastThemeName;
            }
            // Loaded can fire repeatedly, so this flag limits registration with the weak event
            // manager to one, using Theme.current as source to match what the manager delivers.
            if ( isHasListion == false )
            {
                ThemeColorEventMananger.AddListener ( Theme.current, this );
                isHasListion = true;
            }
        }
        #region IWeakEventListener 成员

        /// <summary>
        /// Called by the weak event manager for each delivered theme color change; returning true
        /// reports that the event was handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent ( Type managerType, object source, EventArgs e )
        {
            HandleThemeColorChanged ();
            return true;
        }

        #endregion
    }
}
