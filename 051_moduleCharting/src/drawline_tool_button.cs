/*
 * Builds the small toolbar buttons of the drawing-tools panel as DockPanels that each hold one
 * 22×22 Border. image_tool_button works in one of three modes chosen in its constructor: a colour
 * swatch that reads a per-user ini colour and pushes it to the DrawingCanvas_instance singleton, a
 * text label, or an embedded-resource image with hover, pressed and disabled variants. Hover and
 * click handlers swap the border's brushes and child, while the ischeck setter holds the checked
 * look. expand_tool_button instead lays a corner triangle and a checkmark over its image and only
 * toggles their visibility through ischeck.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Module.Charting
{
    public class image_tool_button : DockPanel, IWeakEventListener
    {
        public bool _ischeck = false;
        /// <summary>
        /// The setter tells modes apart by the border's child. A TextBlock means text mode, where
        /// only brushes change. Otherwise it is image mode: the value is ignored while the button
        /// is disabled or img is null, and the child becomes img_over when checked or hovered. In
        /// swatch mode img is never assigned, so setting ischeck leaves _ischeck unchanged.
        /// Unchecking while the mouse is over keeps the hover look.
        /// </summary>
        public bool ischeck { get { return _ischeck; } set { if (border.Child is TextBlock) { _ischeck = value; if (ischeck) { border.SetBackgroundKey("Drawline_Tools_Button_Press.Background"); border.SetBorderBrushKey("Drawline_Tools_Button_Over_Border.Background"); } else { if (IsMouseOver) { border.SetBackgroundKey("Drawline_Tools_Button_Over.Background"); border.SetBorderBrushKey("Drawline_Tools_Button_Over_Border.Background"); } else { border.Background = Brushes.Transparent; border.SetBorderBrushKey("Brush.Bar"); } } } else { if (!IsEnabled) { return; } if (img == null) { return; } _ischeck = value; if (ischeck) { border.SetBackgroundKey("Drawline_Tools_Button_Press.Background"); border.SetBorderBrushKey("Drawline_Tools_Button_Over_Border.Background"); border.Child = img_over; } else { if (IsMouseOver) { border.SetBackgroundKey("Drawline_Tools_Button_Over.Background"); border.SetBorderBrushKey("Drawline_Tools_Button_Over_Border.Background"); border.Child = img_over; } else { border.Background = Brushes.Transparent; border.SetBorderBrushKey("Brush.Bar"); border.Child = img; } } } } }

        public Image img;
        /// <summary>
        /// Loads an embedded resource by its full manifest name and returns null when no such
        /// resource exists. BitmapCacheOption.OnLoad makes EndInit decode the whole bitmap, which
        /// lets the stream be disposed right after. The result is a fixed 20×20 Image.
        /// </summary>
        public Image create_imgae(string img_path)
        {
            var assembly = Assembly.GetExecutingAssembly();
            string[] names = assembly.GetManifestResourceNames();
            var a4 = assembly.GetManifestResourceStream(img_path);
            if (a4 == null)
            {
                return null;
            }
            var src4 = new System.Windows.Media.Imaging.BitmapImage();
            src4.BeginInit();
            src4.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            src4.StreamSource = a4;
            src4.EndInit();
            a4.Dispose();
            a4.Close();
            return new Image
            {
                Source = src4,
                Width = 20,
                Height = 20
            };
        }
        /// <summary>
        /// When _is_enable_check_change is false, clicks leave ischeck alone, which lets an owner
        /// freeze the checked state.
        /// </summary>
        public bool _is_enable_check_change = true;
        private Border border = new Border();
        public string _show_text = "";
        private Image img_over;
        private Image img_disable;
        public Path pa_palette;

        public TextBlock tb;
        public image_tool_button()
        {

        }
        public image_tool_button(string img_path, string img_over_path, string show_text, string img_disable_path = "")
        {
            _show_text = show_text;

            border.BorderThickness = new Thickness(1);
            Margin = new Thickness(0, 3, 0, 0);
            border.Width = 22;
            border.Height = 22;
            Width = 30;
            Height = 28;
            border.SetBorderBrushKey("Brush.Bar");
            // Swatch mode is chosen by matching show_text exactly against a fixed label, not by a
            // separate flag.
            if (show_text == "画线颜色")
            {
                //读取用户配色信息
                string UserAccount = DataService.Current.auth_info.UserAccount;
                // The colour is read from users\<account>\DrawLine_New\config.ini under the
                // application base folder, section config, key color. The "-1" default marks an
                // absent key, in which case the theme brush is kept.
                string userConfig = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserAccount + "\\DrawLine_New\\config.ini";
                Brush lineColor = Theme.ResourceAs<Brush>("Brush.DrawLineModule");//默认色
                if (System.IO.File.Exists(userConfig))
                {
                    StringBuilder color = new StringBuilder(30);
                    ini_file.GetPrivateProfileString("config", "color", "-1", color, 30, userConfig);
                    String cbBoxSelColor = color.ToString();
                    if (cbBoxSelColor != "-1")
                    {
                        BrushConverter converter = new BrushConverter();
                        lineColor = (Brush)converter.ConvertFromString(cbBoxSelColor);
                    }
                }
                // The brush's string form is parsed back into a Color for the canvas. For a
                // SolidColorBrush that string is its #AARRGGBB value.
                DrawingCanvas_instance.get_instance().ObjectColor = (Color)ColorConverter.ConvertFromString(lineColor.ToString());
                var palette = System.Windows.Application.Current.Resources["palette"] as Geometry;
                pa_palette = new Path
                {
                    Height = 20,
                    Width = 20,
                    Data = palette
                };
                border.SetBackgroundKey("Brush.Sunken");
                border.Child = pa_palette;
                try
                {
                    Brush brush = lineColor;
                    pa_palette.Fill = brush;
                }
                catch (Exception e1)
                {
                    pa_palette.Fill = Brushes.Yellow;
                }

                var brush1 = Theme.ResourceAs<Brush>("PalleteBrush.15");
                DrawingCanvas_instance.get_instance().handleBrush = (SolidColorBrush)brush1;
                // Registering through a weak event manager makes ReceiveWeakEvent run on theme
                // changes without the manager keeping this button alive.
                ThemeColorEventMananger.AddListener(Theme.current, this);
            }
            else if (string.IsNullOrEmpty(img_path) && string.IsNullOrEmpty(img_path))
            {
                var tb = new TextBlock() { FontSize = 11, Foreground = QuickBrushes.LabelForeground, Text = show_text, VerticalAlignment = VerticalAlignment.Center };
                border.Child = tb;
                border.Width = 24;

                //添加鼠标动态效果处理
                this.MouseEnter += (sender, e) =>
                {
                    if (!ischeck)
                    {
                        border.SetBackgroundKey("Drawline_Tools_Button_Over.Background");
                        border.SetBorderBrushKey("Drawline_Tools_Button_Over_Border.Background");
                    }
                };
                this.MouseLeave += (sender, e) =>
                {
                    if (!ischeck)
                    {
                        border.Background = Brushes.Transparent;
                        border.SetBorderBrushKey("Brush.Bar");
                    }
                };
                // A click flips ischeck, which in text mode repaints the pressed or normal look.
                this.MouseLeftButtonDown += (sender, e) =>
                {
                    if (_is_enable_check_change)
                    {
                        ischeck = !ischeck;
                    }
                };
            }
            else
            {
                img = create_imgae(img_path);
                img_over = create_imgae(img_over_path);

                if (!string.IsNullOrEmpty(img_disable_path))
                {
                    // Without a disabled path img_disable stays null, and the disabled handler
                    // below then leaves the border empty.
                    img_disable = create_imgae(img_disable_path);
                }

                border.Child = img;
                // Two labels get no tooltip at all, neither on the image nor on the border below.
                if (show_text.CompareTo("撑压分析") != 0 && show_text.CompareTo("黄金分析") != 0)
                {
                    img.ToolTip = show_text;
                }
            }
            if (show_text.CompareTo("撑压分析") != 0 && show_text.CompareTo("黄金分析") != 0)
            {
                border.ToolTip = show_text;
            }
            this.Children.Add(border);
            DockPanel.SetDock(border, Dock.Top);
            LastChildFill = false;
            //添加鼠标动态效果处理
            if (img != null)
            {
                this.MouseEnter += (sender, e) =>
                {
                    if (!ischeck)
                    {
                        border.SetBackgroundKey("Drawline_Tools_Button_Over.Background");
                        border.SetBorderBrushKey("Drawline_Tools_Button_Over_Border.Background");
                        border.Child = img_over;
                    }
                };
                this.MouseLeave += (sender, e) =>
                {
                    if (!ischeck)
                    {
                        border.Background = Brushes.Transparent;
                        border.SetBorderBrushKey("Brush.Bar");
                        border.Child = img;
                    }
                };
                this.MouseLeftButtonDown += (sender, e) =>
                {
                    // Clicks on the image bubble from img up to this panel, and img has its own
                    // toggle handler. Skipping when OriginalSource is img stops one click from
                    // toggling twice and cancelling itself out.
                    if (_is_enable_check_change && e.OriginalSource != img)
                    {
                        ischeck = !ischeck;
                    }
                };
                img.MouseLeftButtonDown += (sender, e) =>
                {
                    if (_is_enable_check_change)
                    {
                        ischeck = !ischeck;
                    }
                };

                //启用禁用
                this.IsEnabledChanged += (sender, e) =>
                {
                    // When re-enabled, the image matching the current checked state comes back.
                    // When disabled, img_disable is shown, and it may be null.
                    if ((bool)e.NewValue)
                    {
                        border.Child = ischeck ? img_over : img;
                    }
                    else
                    {
                        border.Child = img_disable;
                    }
                };
            }
        }

        /// <summary>
        /// Runs on theme changes, and is registered only in swatch mode, where pa_palette exists.
        /// It resets the swatch fill and the canvas object colour to the theme's
        /// Brush.DrawLineModule, replacing any colour loaded from the user ini, and it refreshes
        /// the handle brush. Returning true reports the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            var brush = Theme.ResourceAs<Brush>("Brush.DrawLineModule");
            pa_palette.Fill = brush;
            DrawingCanvas_instance.get_instance().ObjectColor = (Color)ColorConverter.ConvertFromString(brush.ToString());

            brush = Theme.ResourceAs<Brush>("PalleteBrush.15");
            DrawingCanvas_instance.get_instance().handleBrush = (SolidColorBrush)brush;
            return true;
        }
    }
    /// <summary>
    /// An image button with a corner triangle and a checkmark drawn over the image. It attaches no
    /// input handlers of its own, so its owner sets ischeck, which only shows or hides the two
    /// overlays.
    /// </summary>
    public class expand_tool_button : DockPanel
    {
        public bool _ischeck = false;
        public bool ischeck { get { return _ischeck; } set { _ischeck = value; if (ischeck) { pa1.Visibility = Visibility.Visible; pa2.Visibility = Visibility.Visible; } else { pa1.Visibility = Visibility.Collapsed; pa2.Visibility = Visibility.Collapsed; } } }
        public Image img;
        /// <summary>
        /// This is the same loader as in image_tool_button, and a missing resource likewise returns
        /// null.
        /// </summary>
        public Image create_imgae(string img_path)
        {
            var assembly = Assembly.GetExecutingAssembly();
            string[] names = assembly.GetManifestResourceNames();
            var a4 = assembly.GetManifestResourceStream(img_path);
            if (a4 == null)
            {
                return null;
            }
            var src4 = new System.Windows.Media.Imaging.BitmapImage();
            src4.BeginInit();
            src4.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            src4.StreamSource = a4;
            src4.EndInit();
            a4.Dispose();
            a4.Close();
            return new Image
            {
                Source = src4,
                Width = 20,
                Height = 20
            };
        }

        private Border border = new Border();
        public string _show_text = "";
        Path pa1 = new Path();
        Path pa2 = new Path();
        public expand_tool_button(string img_path, string show_text)
        {
            _show_text = show_text;
            border.BorderThickness = new Thickness(1);
            Margin = new Thickness(0, 3, 0, 0);
            border.Width = 22;
            border.Height = 22;
            Width = 30;
            Height = 28;
            border.SetBorderBrushKey("Brush.Bar");

            img = create_imgae(img_path);//只有波浪线处理这里比较特殊 需要带坐下角小箭头的处理
            img.ToolTip = show_text;

            // A 20×20 Canvas layers the image with the two overlays. ZIndex 5 keeps the overlays
            // above the image, which keeps the default 0 even though it is added after pa1.
            Canvas canvas = new Canvas();
            System.Windows.ResourceDictionary rd = Application.Current.Resources;
            Geometry Data = rd["sanjiao_right_bottom"] as Geometry;

            pa1.Height = 14;
            pa1.Width = 14;
            pa1.Fill = QuickBrushes.ModuleBorder;
            pa1.Data = Data;
            canvas.Children.Add(pa1);
            canvas.Children.Add(img);
            // The 14×14 triangle at (7,7) reaches 21 and the 9×9 checkmark at (11,11) reaches 20.
            // Both therefore sit in the bottom-right corner, with the triangle one pixel past the
            // canvas edge.
            Canvas.SetLeft(pa1, 7);
            Canvas.SetTop(pa1, 7);
            Panel.SetZIndex(pa1, 5);

            Geometry Data2 = rd["Checkmark"] as Geometry;
            pa2.Height = 9;
            pa2.Width = 9;
            pa2.Fill = Theme.ResourceBrush("DrawLineCheckMark");
            pa2.Data = Data2;
            canvas.Children.Add(pa2);
            Canvas.SetLeft(pa2, 11);
            Canvas.SetTop(pa2, 11);
            Panel.SetZIndex(pa2, 5);
            border.Child = canvas;
            canvas.Width = 20;
            canvas.Height = 20;
            // Both overlays start hidden to match _ischeck being false, since the constructor does
            // not go through the setter.
            pa1.Visibility = Visibility.Collapsed;
            pa2.Visibility = Visibility.Collapsed;
            border.ToolTip = show_text;
            this.Children.Add(border);
            DockPanel.SetDock(border, Dock.Top);
            LastChildFill = false;
        }
    }
}
