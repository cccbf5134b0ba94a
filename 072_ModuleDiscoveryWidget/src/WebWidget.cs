/*
 * Two WPF user controls make up one web-app tile: an upper part shows the app's icon with a close
 * button on hover, and a lower part shows the app's name, which the user can rename in place. The
 * upper control chooses its icon from the item's thumbnail. When the thumbnail is the default
 * browser marker, it fetches the host's favicon on a background task, writes it back to the item
 * as base64, and moves the image update onto the UI thread. Each control keeps the WebAppItem
 * passed to its constructor, changes it directly and saves it through
 * WebAppManager.instance.update. The name box starts disabled, turns editable on double-click, and
 * saves on Enter or on loss of focus.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using Weldalio.Context.Misc;
using Theme = Weldalio.UI.Theme;
namespace Module.DiscoveryWidget
{
    /// <summary>
    /// Upper part of the tile: the icon and the close button, layered in a single grid cell.
    /// </summary>
    class SingleUpWebWidget : UserControl
    {
        public Border TopContentPanel;
        public WebAppItem _Item;
        public Border CloseButton;
        public Border MainImage;
        /// <summary>
        /// Set to true on a left mouse-down on the close button; this class never resets it.
        /// </summary>
        public bool IsClickClosing = false;
        public SingleUpWebWidget(WebAppItem item)
        {
            this._Item = item;
            this.InitDefault();
        }
        /// <summary>
        /// Builds each part only while its field is null, so a part assigned before the call is
        /// kept.
        /// </summary>
        void InitDefault()
        {
            if (MainImage == null)
            {
                MainImage = new Border()
                {

                    Child = new WeldalioIconConst(WebIcon.DefaultBrowser),
                    Height = 100,
                    Width = 100,
                    MinWidth = 100,
                    MinHeight = 100,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    CornerRadius = new CornerRadius(10),

                };
                MainImage.SetBorderBrushKey("Brush.Border");

                try
                {
                    // An item whose apptype is not -1 and that has a thumbnail treats the
                    // thumbnail as an icon key. Any other thumbnail is either decoded as base64
                    // image bytes or, if it equals the default browser marker, triggers a favicon
                    // fetch.
                    if (_Item.apptype != -1 && !string.IsNullOrEmpty(_Item.thumbnail))
                    {
                        MainImage.Child = new WeldalioIconConst(_Item.thumbnail);
                    }
                    else
                    {
                        if (_Item.thumbnail != WebIcon.DefaultBrowser)
                        {
                            // A null thumbnail makes Convert.FromBase64String throw, and the outer
                            // catch falls back to the default browser drawing; undecodable image
                            // bytes are swallowed inside SetDefaultImage, so the default icon
                            // stays.
                            SetDefaultImage(new MemoryStream(Convert.FromBase64String(_Item.thumbnail)));
                        }
                        else
                        {
                            // Runs off the UI thread and swallows every failure, so a failed fetch
                            // just leaves the default icon in place.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    if (!_Item.Url.StartsWith("http://") && !_Item.Url.StartsWith("https://"))
                                    {
                                        _Item.Url = "http://" + _Item.Url;
                                    }
                                    var uri = new Uri(_Item.Url);
                                    // Built from the host only, with no scheme, so the request
                                    // goes to the site root whatever path the URL had.
                                    string icoPath = uri.Host + "/favicon.ico";
                                    var request = new http_request();
                                    var response = request.get(icoPath);
                                    if (response != null)
                                    {
                                        // Only a Content-Type of exactly "image/x-icon" is
                                        // accepted; any other type leaves the default icon.
                                        if (response.get_header("Content-Type").Equals("image/x-icon") && response.data != null)
                                        {
                                            // Once stored as base64, the thumbnail no longer
                                            // equals the default marker, so a later construction
                                            // of an apptype -1 item decodes it instead of fetching
                                            // again.
                                            _Item.thumbnail = Convert.ToBase64String(response.data);
                                            // WPF elements may only be touched on their owning
                                            // thread, so the image swap is queued to the
                                            // Dispatcher, while the save runs right here on the
                                            // background thread.
                                            Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                SetDefaultImage(new MemoryStream(response.data));
                                            }));
                                            Weldalio.Sdk.WebAppManager.instance.update(_Item);
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            });
                        }
                    }
                }
                catch
                {
                    MainImage.Child = new WeldalioIconConst("DrawingGroup.DefaultBrowser");
                }
            }
            if (CloseButton == null)
            {
                WeldalioIcon icon = new WeldalioIcon("DrawingGroup.Window.Close") { Width = 13, Height = 13 };
                CloseButton = new Border()
                {
                    Child = icon,
                    CornerRadius = new CornerRadius(15),
                    Height = 25,
                    Width = 25,
                    Visibility = Visibility.Hidden,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Margin = new Thickness(0, 5, 5, 0)
                };
                CloseButton.SetBackgroundKey("Brush.ControlMouseOver");
                CloseButton.Opacity = 1;
                // Only raises the flag; this class does not remove the tile on that click.
                CloseButton.MouseLeftButtonDown += (sender, e) =>
                   {
                       this.IsClickClosing = true;
                   };
            }
            if (TopContentPanel == null)
            {
                Grid topContent = new Grid()
                {
                    Height = 115,
                    Width = 125,
                };
                this.Background = Weldalio.Sdk.QuickBrushes.DataMacro;
                // The close button is added to the grid before the image, so without this Z-index
                // the image would draw over it.
                Panel.SetZIndex(this.CloseButton, 100);
                Grid.SetColumn(MainImage, 0);
                Grid.SetColumn(CloseButton, 0);
                Grid.SetRow(MainImage, 0);
                Grid.SetRow(MainImage, 0);
                topContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
                topContent.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                topContent.Children.Add(CloseButton);
                topContent.Children.Add(MainImage);
                TopContentPanel = new Border()
                {
                    BorderThickness = new Thickness(0),
                    Child = topContent,
                    CornerRadius = new CornerRadius(10),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                };
                // Marking the tunnelling mouse-up as handled keeps the bubbling MouseLeftButtonUp
                // from reaching the image, the close button and ancestor handlers that don't ask
                // for handled events.
                TopContentPanel.PreviewMouseLeftButtonUp += MouseLeftDown;
                // The close button is shown only while the pointer is over the tile; Hidden keeps
                // its layout space, so the tile does not shift.
                TopContentPanel.MouseEnter += (sender, e) =>
                {
                    CloseButton.Visibility = Visibility.Visible;
                };
                TopContentPanel.MouseLeave += (sender, e) =>
                {
                    CloseButton.Visibility = Visibility.Hidden;
                };
                this.Content = TopContentPanel;
                this.MinWidth = 125;
            }
            this.SetBackgroundKey("Brush.Transparent");

        }
        /// <summary>
        /// Frees the unmanaged icon handle that Bitmap.GetHicon returns, which the caller must
        /// release.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);
        /// <summary>
        /// Takes ownership of the stream and disposes it. It sets MainImage.Child, so it must run
        /// on the UI thread, and any decode error is swallowed, leaving the current child.
        /// </summary>
        void SetDefaultImage(MemoryStream ms)
        {
            try
            {
                using (ms)
                using (var bitmap = new System.Drawing.Bitmap(ms))
                {
                IntPtr icon = bitmap.GetHicon();
                try
                {
                var result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                this.MainImage.Child = new System.Windows.Controls.Image() { Source = result, Width = 90, Height = 90 };
                MainImage.BorderThickness = new Thickness(1);
                }
                finally
                {
                    // In the finally block so the handle is released even when building the
                    // BitmapSource throws.
                    DestroyIcon(icon);
                }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles mouse-up despite its name; it only stops the event from travelling further.
        /// </summary>
        void MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Searches the main window's logical tree for every IOpenNewWebPage and passes the item to
        /// each, skipping this control.
        /// </summary>
        public void GoToUrl()
        {
            foreach (var item in Weldalio.Sdk.Helpers.find_logic_children<IOpenNewWebPage>(Application.Current.MainWindow))
            {
                if (item != this)
                {
                    item.OpenNewUrl(_Item);
                }
            }
        }
        /// <summary>
        /// Removes the item from the manager first; only an item whose apptype is not -1 then sends
        /// a Delete notice to every IDiscoveryModifyNotity in the main window's logical tree.
        /// </summary>
        public void CloseThis()
        {
            Weldalio.Sdk.WebAppManager.instance.remove(_Item);
            if (_Item.apptype != -1)
            {
                foreach (var msg in Weldalio.Sdk.Helpers.find_logic_children<IDiscoveryModifyNotity>(Application.Current.MainWindow))
                {
                    msg.NotifyToControl(Weldalio.Sdk.ModuleModel.OpType.Delete, this._Item);
                }
            }
        }
    }
    /// <summary>
    /// Lower part of the tile: a name box that can be edited, laid over a dashed outline that shows
    /// on hover and during editing.
    /// </summary>
    class SingleBottomWidget : UserControl
    {
        public Grid BottomContentPanel;
        public TextBox txt_Name;
        /// <summary>
        /// Its stroke turns to "Brush.Rise" when the name is at or over MaxSize characters, and
        /// back to "Brush.ContainerBorder" below that.
        /// </summary>
        public System.Windows.Shapes.Rectangle shap = new System.Windows.Shapes.Rectangle() { StrokeDashArray = new DoubleCollection() { 4, 2, 4, 2 }, StrokeThickness = 1, Stroke = Theme.ResourceBrush("Brush.ContainerBorder"), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Visibility = System.Windows.Visibility.Hidden, Height = 22, Width = 112 };
        public WebAppItem _Item;
        /// <summary>
        /// Matches the TextBox MaxLength, which limits only typed input; the over-length branch in
        /// Txt_Name_TextChanged covers text set in code.
        /// </summary>
        int MaxSize = 200;
        public SingleBottomWidget(WebAppItem item)
        {
            this._Item = item;
            this.InitDefault();
        }
        void InitDefault()
        {
            if (this.txt_Name == null)
            {
                // Tag holds the last accepted text so that an over-long value can be reverted. The
                // box starts disabled, so it only shows the name until it is double-clicked.
                this.txt_Name = new TextBox() { MaxLength = MaxSize, Text = this._Item.name, Tag = this._Item.name, IsEnabled = false, BorderThickness = new System.Windows.Thickness(0), Width = 100, Height = 20, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
                txt_Name.SetBackgroundKey("Brush.Module");
                txt_Name.SetForegroundKey("Brush.Text");
                this.txt_Name.CaretBrush = QuickBrushes.HighLight;
                this.txt_Name.TextChanged += this.Txt_Name_TextChanged;
            }
            if (BottomContentPanel == null)
            {
                BottomContentPanel = new Grid() { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                Label label_Name = new Label() { Content = this.txt_Name };
                Grid.SetColumn(label_Name, 0);
                Grid.SetColumn(shap, 0);
                Grid.SetRow(label_Name, 0);
                Grid.SetRow(shap, 0);
                BottomContentPanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
                BottomContentPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                // The outline is added first so that the label and text box draw on top of it.
                BottomContentPanel.Children.Add(shap);
                BottomContentPanel.Children.Add(label_Name);
                label_Name.PreviewMouseDoubleClick += this.BottomContentPanel_MouseDoubleClick;
                label_Name.PreviewLostKeyboardFocus += this.BottomContentPanel_LostFocus;
                label_Name.PreviewKeyDown += BottomContentPanel_PreviewKeyDown;
            }
            else
            {
                // Reached only on a repeat call, after the panel already exists; it refreshes the
                // shown name from the item.
                this.txt_Name.Text = _Item.name;
            }
            this.MouseEnter += SingleBottomWidget_MouseEnter;
            this.MouseLeave += SingleBottomWidget_MouseLeave;
            this.PreviewKeyDown += SingleBottomWidget_PreviewKeyDown;
            this.Content = this.BottomContentPanel;
        }
        /// <summary>
        /// PreviewKeyDown tunnels down, so this runs before the label's handler. On Enter it saves
        /// the name, then the label's handler disables the box again, saves once more and marks the
        /// key handled.
        /// </summary>
        void SingleBottomWidget_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.txt_Name.IsEnabled = false;
                // An emptied box falls back to the name already stored, so a name is never saved
                // as empty.
                if (string.IsNullOrEmpty(this.txt_Name.Text))
                {
                    this.txt_Name.Text = this._Item.name;
                }
                this._Item.name = this.txt_Name.Text;
                Weldalio.Sdk.WebAppManager.instance.update(this._Item);
                shap.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// While editing is on, the outline stays visible after the pointer leaves.
        /// </summary>
        void SingleBottomWidget_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.txt_Name.IsEnabled)
            {
                shap.Visibility = Visibility.Hidden;
            }
        }

        void SingleBottomWidget_MouseEnter(object sender, MouseEventArgs e)
        {
            shap.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Moves the caret to the end on every change. For example, a 201-character value set in
        /// code reverts to Tag and turns the stroke red; that revert raises this handler again with
        /// the old text. Exactly 200 characters is accepted with a red stroke, and anything shorter
        /// is accepted with the normal stroke.
        /// </summary>
        void Txt_Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
            this.txt_Name.SelectionStart = this.txt_Name.Text.Length;
            if (this.txt_Name.Text.Length > MaxSize)
            {
                this.txt_Name.Text = this.txt_Name.Tag.ToString();
                shap.Stroke = Theme.ResourceBrush("Brush.Rise");
            }
            else if (this.txt_Name.Text.Length == MaxSize)
            {
                this.txt_Name.Tag = this.txt_Name.Text;
                this.txt_Name.SelectionStart = this.txt_Name.Text.Length;
                shap.Stroke = Theme.ResourceBrush("Brush.Rise");
            }
            else
            {
                this.txt_Name.Tag = this.txt_Name.Text;
                shap.Stroke = Theme.ResourceBrush("Brush.ContainerBorder");
            }
        }
        void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Disables the box and saves on Enter, but does not copy the text into _Item.name or
        /// restore an empty box; the control-level handler that runs first does that.
        /// </summary>
        void BottomContentPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Enter))
            {
                this.txt_Name.IsEnabled = false;
                this.shap.Visibility = Visibility.Hidden;
                Weldalio.Sdk.WebAppManager.instance.update(this._Item);
                e.Handled = true;
            }
        }
        /// <summary>
        /// A Preview event, so it runs as focus starts to leave the box; the commit steps are the
        /// same as for Enter.
        /// </summary>
        void BottomContentPanel_LostFocus(object sender, RoutedEventArgs e)
        {
            this.txt_Name.IsEnabled = false;
            if (string.IsNullOrEmpty(this.txt_Name.Text))
            {
                this.txt_Name.Text = this._Item.name;
            }
            this._Item.name = this.txt_Name.Text;
            Weldalio.Sdk.WebAppManager.instance.update(this._Item);
            this.shap.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Enables the box, focuses it and places the caret at the end. A name already at MaxSize,
        /// for example 200 characters, shows the red stroke at once; marking the event handled
        /// keeps the double-click from reaching the box itself.
        /// </summary>
        void BottomContentPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.txt_Name.IsEnabled = true;
            this.txt_Name.Focus();
            this.BorderThickness = new Thickness(0);
            shap.Visibility = Visibility.Visible;
            this.txt_Name.SelectionStart = this.txt_Name.Text.Length;
            if (txt_Name.Text.Length < MaxSize)
            {
                shap.Stroke = Theme.ResourceBrush("Brush.ContainerBorder");
            }
            else
            {
                shap.Stroke = Theme.ResourceBrush("Brush.Rise");
            }
            e.Handled = true;
        }
    }
}
