/*
 * Builds the small toolbar buttons of the draw-line tools. image_tool_button picks one of three
 * looks in its constructor: a palette swatch filled with the user's saved line colour, a text
 * label, or an image that swaps to a hover/pressed picture. The ischeck setter and the mouse
 * handlers follow one rule, so checked and hovered buttons look alike and the rest fall back to a
 * transparent background. expand_tool_button stacks an image under two hidden overlay shapes that
 * its ischeck setter reveals together. Both load their pictures from embedded resources of the
 * running assembly.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using Microsoft.Win32;
using System.IO.Compression;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Toggle button held in a 30×28 DockPanel around a single 22×22 border; the border's Child is
    /// the palette Path, a TextBlock or one of the images, and that child decides how ischeck
    /// behaves.
    /// </summary>
    public class image_tool_button : DockPanel, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Backing value of ischeck; writing it directly skips the border restyling that the setter
        /// does.
        /// </summary>
        public bool _ischeck = false;
        /// <summary>
        /// Gates only the mouse-click toggles; code can still set ischeck while this is false.
        /// </summary>
        public bool _is_enable_check_change = true;

        public bool ischeck
        {
            get => _ischeck;
            // Text buttons always take the value and restyle, even when disabled. Other buttons
            // ignore the call when disabled or when img is null, which includes palette buttons,
            // so those never become checked. Unchecking while the mouse is over the button keeps
            // the hover look, matching the MouseEnter handlers.
            set
            {
                if (this.border.Child is TextBlock)
                {
                    this._ischeck = value;
                    if (ischeck)
                    {
                        var border = this.border;
                        BorderExtension.SetBackgroundKey(border, BrushKeys.T1);
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
                    }
                    else if (IsMouseOver)
                    {
                        var border = this.border;
                        BorderExtension.SetBackgroundKey(border, BrushKeys.T1);
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
                    }
                    else
                    {
                        border.Background = Brushes.Transparent;
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);
                    }
                    return;
                }
                if (!IsEnabled)
                {
                    return;
                }
                if (this.img == null)
                {
                    return;
                }
                this._ischeck = value;
                if (ischeck)
                {
                    var border = this.border;
                    BorderExtension.SetBackgroundKey(border, BrushKeys.T1);
                    BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
                    // The pressed look reuses img_over, the same picture shown on hover.
                    this.border.Child = this.img_over;
                }
                else if (IsMouseOver)
                {
                    var border = this.border;
                    BorderExtension.SetBackgroundKey(border, BrushKeys.T1);
                    BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
                    this.border.Child = this.img_over;
                }
                else
                {
                    // Only the unhovered, unchecked state goes back to the normal image and the L1
                    // border.
                    border.Background = Brushes.Transparent;
                    BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);
                    this.border.Child = this.img;
                }
            }
        }

        /// <summary>
        /// Returns null when no manifest resource has this name, and an empty Image if loading
        /// throws. Names use the embedded-resource form, e.g.
        /// "Weldalio.Widgets.Charting.Resources.lock.png".
        /// </summary>
        public Image create_imgae(string img_path)
        {
            try
            {
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(img_path);
                if (manifestResourceStream == null)
                {
                    return null;
                }
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the stream can be disposed
                // right after; with a deferred cache option the bitmap would still read from it.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = manifestResourceStream;
                bitmapImage.EndInit();
                manifestResourceStream.Dispose();
                manifestResourceStream.Close();
                Image image = new Image();
                image.Source = bitmapImage;
                // 20×20 fits inside the 22×22 border once its 1-pixel edge is taken on each side
                // (22 - 2 = 20).
                image.Width = 20;
                image.Height = 20;
                return image;
            }
            catch (Exception e)
            {
            }

            return new Image();
        }

        /// <summary>
        /// Only child of the panel; every state change restyles it through the theme brush keys.
        /// </summary>
        private Border border = new Border();

        public image_tool_button()
        {
        }

        /// <summary>
        /// Normal picture; null for palette and text buttons, and the hover and click wiring at the
        /// end of the constructor is attached only when it is set.
        /// </summary>
        public Image img;
        public TextBlock tb;
        public string _show_text = "";

        /// <summary>
        /// img_over serves both hover and checked; img_disable stays null when no disable path is
        /// given.
        /// </summary>
        private Image img_over;
        private Image img_disable;

        /// <summary>
        /// The branch is chosen by show_text first, then by img_path: the palette label wins even
        /// if image paths are passed, and an empty img_path gives a text button.
        /// </summary>
        public image_tool_button(string img_path, string img_over_path, string show_text,
            string img_disable_path = "")
        {
            _show_text = show_text;
            border.BorderThickness = new Thickness(1);
            this.Margin = new Thickness(0, 3, 0, 0);
            border.Width = 22;
            border.Height = 22;
            this.Width = 30;
            this.Height = 28;
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);

            // Palette button: starts from the theme's DrawLineModule brush and overrides it with
            // the colour saved for the current account.
            if (show_text == "画线颜色")
            {
                var account = NewProtocol.CurrentToken.Info.Account;

                // The file is <BaseDirectory>users\<account>\DrawLine_New\config.ini, with the
                // account name taken from NewProtocol.CurrentToken, so each account reads its own
                // file.
                var path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\DrawLine_New\\config.ini";
                System.Windows.Media.Brush defaultBrush = Theme.Brushes[BrushKeys.DrawLineModule];
                if (File.Exists(path))
                {
                    // "-1" is the default returned when the key is missing; any other text is
                    // parsed by BrushConverter, e.g. "#FFFF0000" gives a red SolidColorBrush.
                    var colors = ini_file.GetPrivateProfileString("config", "color", "-1", path);
                    if (colors != "-1")
                    {
                        System.Windows.Media.BrushConverter casnew = new System.Windows.Media.BrushConverter();
                        defaultBrush = (System.Windows.Media.Brush) casnew.ConvertFromString(colors);
                    }
                }

                // The shared canvas gets the same colour: a SolidColorBrush prints as #AARRGGBB,
                // which ColorConverter parses back into a Color.
                DrawingCanvas_instance.get_instance().ObjectColor =
                    (System.Windows.Media.Color) System.Windows.Media.ColorConverter.ConvertFromString(
                        (defaultBrush).ToString());

                var geometry = Application.Current.Resources["palette"] as Geometry;
                // The 20×20 Path filled with the chosen colour is the swatch and stays the
                // border's Child; no hover or click handlers are attached for this kind of button.
                pa_palette = new System.Windows.Shapes.Path() {Height = 20, Width = 20, Data = geometry};
                BorderExtension.SetBackgroundKey(this.border, BrushKeys.F1);
                border.Child = pa_palette;
                try
                {
                    Brush color = defaultBrush as System.Windows.Media.Brush;
                    pa_palette.Fill = color;
                }
                catch (System.Exception e)
                {
                    // Falls back to a yellow swatch if assigning the fill throws.
                    pa_palette.Fill = Brushes.Yellow;
                }
            }
            else if (string.IsNullOrEmpty(img_path) && string.IsNullOrEmpty(img_path))
            {
                TextBlock tb = new TextBlock
                {
                    FontSize = 11,
                    Text = show_text,
                    VerticalAlignment = VerticalAlignment.Center
                };
                TextBlockExtension.SetForegroundKey(tb, BrushKeys.C2);
                this.border.Child = tb;
                border.Width = 24;
                // Hover lights the border only while unchecked, so a checked button keeps its look
                // when the mouse leaves.
                this.MouseEnter += (sender, e) =>
                {
                    if (ischeck == false)
                    {
                        var border = this.border;
                        BorderExtension.SetBackgroundKey(border, BrushKeys.T1);
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
                    }
                };
                this.MouseLeave += (sender, e) =>
                {
                    if (ischeck == false)
                    {
                        border.Background = Brushes.Transparent;
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);
                    }
                };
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
                // Image button: a missing resource gives a null image, and one that fails to load
                // gives an empty Image.
                img = create_imgae(img_path);
                img_over = create_imgae(img_over_path);
                if (!string.IsNullOrEmpty(img_disable_path))
                {
                    img_disable = create_imgae(img_disable_path);
                }

                this.border.Child = img;
                // These two labels get no tooltip, neither on the image here nor on the border
                // below.
                if (show_text.CompareTo("撑压分析") != 0 && show_text.CompareTo("黄金分析") != 0)
                {
                    this.img.ToolTip = show_text;
                }
            }

            if (show_text.CompareTo("撑压分析") != 0 && show_text.CompareTo("黄金分析") != 0)
            {
                border.ToolTip = show_text;
            }

            Children.Add(border);
            DockPanel.SetDock(border, Dock.Left);
            // With LastChildFill false the border keeps its set size on the left instead of
            // stretching across the 30-pixel panel.
            this.LastChildFill = false;
            // Palette and text buttons skip this block, since their img is null.
            if (img != null)
            {
                // Same hover rule as the text button, plus a swap between img and img_over.
                MouseEnter += (sender, e) =>
                {
                    if (!ischeck)
                    {
                        var border = this.border;
                        BorderExtension.SetBackgroundKey(border, BrushKeys.T1);
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
                        this.border.Child = img_over;
                    }
                };
                MouseLeave += (sender, e) =>
                {
                    if (!ischeck)
                    {
                        border.Background = Brushes.Transparent;
                        BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);
                        this.border.Child = this.img;
                    }
                };
                // A click on img raises MouseLeftButtonDown on img and then again on this panel;
                // skipping img as the source here leaves img's own handler to toggle once, instead
                // of toggling twice back to where it started.
                MouseLeftButtonDown += (sender, e) =>
                {
                    if (_is_enable_check_change && e.OriginalSource != img)
                        ischeck = !ischeck;
                };
                img.MouseLeftButtonDown += (sender, e) =>
                {
                    if (_is_enable_check_change)
                        ischeck = !ischeck;
                };
                // Swaps the image when enabled changes. Re-enabling shows the pressed image when
                // checked, else the normal one.
                this.IsEnabledChanged += (sender, e) =>
                {
                    if ((bool) e.NewValue)
                    {
                        this.border.Child = ischeck ? img_over : img;
                    }
                    else
                    {
                        // Without an img_disable_path, img_disable is null and the border is left
                        // empty while disabled.
                        this.border.Child = img_disable;
                    }
                };
            }
        }

        /// <summary>
        /// Swatch shown by the palette button; null on every other button.
        /// </summary>
        public System.Windows.Shapes.Path pa_palette;

        /// <summary>
        /// Resets the swatch and the shared canvas colour to the theme's DrawLineModule brush,
        /// dropping any colour read from config.ini; it sets the canvas colour even on buttons
        /// without a swatch, and any exception is swallowed.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            try
            {
                System.Windows.Media.Brush defaultBrush = Theme.Brushes[BrushKeys.DrawLineModule];
                if (this.pa_palette != null)
                    pa_palette.Fill = defaultBrush;
                DrawingCanvas_instance.get_instance().ObjectColor =
                    (System.Windows.Media.Color) System.Windows.Media.ColorConverter.ConvertFromString(
                        (defaultBrush).ToString());
            }
            catch (System.Exception e)
            {
            }
        }
    }

    /// <summary>
    /// Image button with two overlay shapes; it attaches no mouse handlers, so ischeck changes only
    /// when other code sets it.
    /// </summary>
    public class expand_tool_button : DockPanel
    {
        public bool _ischeck = false;

        public bool ischeck
        {
            get => _ischeck;
            set
            {
                this._ischeck = value;
                // Both overlays show or hide together; the image underneath never changes.
                if (ischeck)
                {
                    pa1.Visibility = Visibility.Visible;
                    pa2.Visibility = Visibility.Visible;
                }
                else
                {
                    pa1.Visibility = Visibility.Hidden;
                    pa2.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Same loader as image_tool_button's: null when the resource is missing, an empty Image
        /// when loading throws, otherwise a 20×20 image.
        /// </summary>
        public Image create_imgae(string img_path)
        {
            try
            {
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(img_path);
                if (manifestResourceStream == null)
                {
                    return null;
                }
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = manifestResourceStream;
                bitmapImage.EndInit();
                manifestResourceStream.Dispose();
                manifestResourceStream.Close();
                Image image = new Image();
                image.Source = bitmapImage;
                image.Width = 20;
                image.Height = 20;
                return image;
            }
            catch (Exception e)
            {
            }

            return new Image();
        }

        private Border border = new Border();

        public Image img;

        //文字
        public string _show_text = "";

        /// <summary>
        /// Overlays drawn over img: pa1 uses the sanjiao_right_bottom geometry and pa2 the
        /// Checkmark, and both stay hidden until ischeck is set.
        /// </summary>
        private System.Windows.Shapes.Path pa1 = new System.Windows.Shapes.Path();
        private System.Windows.Shapes.Path pa2 = new System.Windows.Shapes.Path();


        public expand_tool_button(string img_path, string show_text)
        {
            _show_text = show_text;
            border.BorderThickness = new Thickness(1);
            this.Margin = new Thickness(0, 3, 0, 0);
            border.Width = 22;
            border.Height = 22;
            this.Width = 30;
            this.Height = 28;
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);
            img = create_imgae(img_path);
            this.img.ToolTip = show_text;
            // A 20×20 canvas holds the image at its top-left and the overlays at fixed offsets:
            // the 14×14 pa1 at (7,7) and the 9×9 pa2 at (11,11), so their far edges reach 21 and
            // 20, at the bottom-right corner.
            Canvas canvas = new Canvas();
            var styles = Application.Current.Resources;
            Geometry geometry1 = styles["sanjiao_right_bottom"] as Geometry;
            pa1.Height = 14;
            pa1.Width = 14;
            // SetResourceReference binds the fill to the theme resource, so it follows later theme
            // changes with no code here.
            pa1.SetResourceReference(Shape.FillProperty, BrushKeys.F3);
            pa1.Data = geometry1;
            canvas.Children.Add(pa1);
            Canvas.SetLeft(pa1, 7);
            Canvas.SetTop(pa1, 7);
            // ZIndex 5 draws the overlays above the image, which keeps the default of 0.
            Canvas.SetZIndex(pa1, 5);

            canvas.Children.Add(this.img);
            border.Child = canvas;
            canvas.Width = 20;
            canvas.Height = 20;

            Geometry geometry2 = styles["Checkmark"] as Geometry;
            pa2.Height = 9;
            pa2.Width = 9;
            pa2.SetResourceReference(Shape.FillProperty, BrushKeys.C4);
            pa2.Data = geometry2;
            canvas.Children.Add(pa2);
            Canvas.SetLeft(pa2, 11);
            Canvas.SetTop(pa2, 11);
            Canvas.SetZIndex(pa2, 5);

            pa1.Visibility = Visibility.Hidden;
            pa2.Visibility = Visibility.Hidden;
            border.ToolTip = show_text;
            Children.Add(border);
            DockPanel.SetDock(border, Dock.Left);
            this.LastChildFill = false;
        }
    }
}
