/*
 * Two WPF user controls show a stored web app entry: a 100×100 icon tile with a close button that
 * appears on hover, and a caption that becomes editable on double-click. Both keep the WebAppItem
 * passed to their constructor and change it in place. The tile picks its icon from the item's
 * thumbnail, or fetches the site's favicon in the background, saves it as base64 on the item and
 * persists it through WebAppManager.instance.Update. The caption commits an edit on Enter or on
 * focus loss, but only after ContentSecurityTip accepts the text, then updates and persists the
 * item.
 */
using LightweightJsonConverter;
using Weldalio.Context.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ContentSecurity;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;

namespace Weldalio.Widgets
{
    class SingleUpWebWidget : UserControl
    {
        public Border TopContentPanel;
        public WebAppItem _Item;
        public Border CloseButton;
        public Border MainImage;
        /// <summary>
        /// Set to true only by the close button's mouse-down handler; nothing in this class resets
        /// it or acts on it.
        /// </summary>
        public bool IsClickClosing = false;
        public SingleUpWebWidget(WebAppItem item)
        {
            _Item = item;
            InitDefault();
        }

        /// <summary>
        /// Each part is built only while its field is null, so a repeated call keeps the existing
        /// elements. MainImage and CloseButton must exist before the layout block runs, because
        /// that block places both in its grid.
        /// </summary>
        private void InitDefault()
        {
            if (MainImage == null)
            {
                MainImage = new Border()
                {
                    Height = 100,
                    Width = 100,
                    MinWidth = 100,
                    MinHeight = 100,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    CornerRadius = new CornerRadius(10),
                    Child = new WeldalioIconConst(WebIcon.DefaultBrowser) { Height = 100, Width = 100 }
                };

                MainImage.SetBorderBrushKey(BrushKeys.L2);
                try
                {
                    // If apptype is not -1 and a thumbnail is set, the thumbnail is passed to
                    // WeldalioIconConst as an icon. Otherwise it is treated as base64 image data,
                    // unless it equals the WebIcon.DefaultBrowser marker, in which case the
                    // favicon is fetched instead.
                    if (_Item.apptype != -1 && !string.IsNullOrEmpty(_Item.thumbnail))
                    {
                        MainImage.Child = new WeldalioIconConst(_Item.thumbnail) { Height = 100, Width = 100 };
                    }
                    else
                    {
                        if (_Item.thumbnail != WebIcon.DefaultBrowser)
                        {
                            // Text that is not valid base64 makes Convert throw FormatException,
                            // which the outer catch handles by switching to the named default
                            // icon. Image decode errors are handled inside SetDefaultImage, which
                            // leaves the current child in place.
                            SetDefaultImage(new MemoryStream(Convert.FromBase64String(_Item.thumbnail)));
                        }
                        else
                        {
                            // The fetch runs on a thread pool task, so the constructor returns at
                            // once with the default icon. Any failure in the lambda is swallowed,
                            // and the default icon stays.
                            Task.Factory.StartNew(async () =>
                            {
                                try
                                {
                                    if (!_Item.Url.StartsWith("http://") && !_Item.Url.StartsWith("https://"))
                                    {
                                        _Item.Url = "http://" + _Item.Url;
                                    }
                                    Uri uri = new Uri(_Item.Url);
                                    var icon_bytes = await Globals.HttpByteArrayAsync(uri.AbsoluteUri.Substring(0, uri.AbsoluteUri.LastIndexOf(uri.PathAndQuery)) + "/favicon.ico");
                                    if (icon_bytes != null)
                                    {
                                        // Storing the icon as base64 means a later tile for an
                                        // item with apptype -1 decodes these bytes instead of
                                        // fetching them again.
                                        _Item.thumbnail = Convert.ToBase64String(icon_bytes);
                                        // MainImage belongs to the UI thread, so the image is set
                                        // through Dispatcher.Invoke. The worker waits until that
                                        // call finishes.
                                        Dispatcher.Invoke(() =>
                                        {
                                            SetDefaultImage(new MemoryStream(icon_bytes));
                                        });
                                        WebAppManager.instance.Update(_Item);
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
                    MainImage.Child = new WeldalioIconConst("DrawingGroup.DefaultBrowser") { Height = 100, Width = 100 };

                }

            }

            if (CloseButton == null)
            {
                WeldalioIcon icon = new WeldalioIcon("DrawingGroup.Window.Close")
                {
                    SizePattern = IconSizePattern.HeightDefined
                };
                CloseButton = new Border
                {
                    Child = icon,
                    CornerRadius = new CornerRadius(15),
                    Height = 25,
                    Width = 25,
                    Visibility = Visibility.Collapsed,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 5, 5, 0)
                };

                CloseButton.SetBackgroundKey(BrushKeys.F4);
                CloseButton.Opacity = 1;
                // This only records the click. Removing the item is done by CloseThis.
                CloseButton.MouseLeftButtonDown += async (sender, e) =>
                {
                    IsClickClosing = true;
                };
            }


            if (TopContentPanel == null)
            {
                // A single-cell grid, 115 high and 125 wide, holds both the close button and the
                // image.
                Grid BottomContentPanel = new Grid();
                BottomContentPanel.Height = 115;
                BottomContentPanel.Width = 125;

                this.SetBackgroundKey(BrushKeys.DataFieldValue);
                // Both elements share one cell, and MainImage is added after CloseButton, so it
                // would draw on top. A Z-index of 100 keeps the button above the image.
                Panel.SetZIndex(CloseButton, 100);
                Grid.SetColumn(MainImage, 0);
                Grid.SetColumn(CloseButton, 0);
                Grid.SetRow(MainImage, 0);
                Grid.SetRow(MainImage, 0);
                BottomContentPanel.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(100, GridUnitType.Star),
                });
                BottomContentPanel.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(100, GridUnitType.Star),
                });
                BottomContentPanel.Children.Add(CloseButton);
                BottomContentPanel.Children.Add(MainImage);

                TopContentPanel = new Border()
                {
                    BorderThickness = ThickNessHelper.zero,
                    Child = BottomContentPanel,
                    CornerRadius = new CornerRadius(10),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };


                // The tunnelling left-button-up handler marks the event handled. Bubbling handlers
                // that ignore handled events then never see the release.
                TopContentPanel.PreviewMouseLeftButtonUp += MouseLeftDown;
                // The close button is shown only while the pointer is over the tile.
                TopContentPanel.MouseEnter += async (sender, e) =>
                {
                    CloseButton.Visibility = Visibility.Visible;

                };
                TopContentPanel.MouseLeave += async (sender, e) =>
                {
                    CloseButton.Visibility = Visibility.Collapsed;

                };
                this.Content = TopContentPanel;
                this.MinWidth = 125;

            }

            // This runs last, so it replaces the DataFieldValue background set during the first
            // layout build.
            this.SetBackgroundKey(BrushKeys.Transparent);
        }

        /// <summary>
        /// GetHicon returns a GDI icon handle that garbage collection does not free, so it is
        /// released through this native call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Decodes the stream with System.Drawing, turns it into an HICON, and builds a WPF
        /// BitmapSource from that handle. The result is shown at 90×90 with a 1-pixel border.
        /// Errors are swallowed. Because it touches MainImage, it must run on the UI thread.
        /// </summary>
        private void SetDefaultImage(MemoryStream ms)
        {
            try
            {
                using var bitmap = new System.Drawing.Bitmap(ms);
                var iconHandle = bitmap.GetHicon();
                var bitmapSrc = Imaging.CreateBitmapSourceFromHIcon(iconHandle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                MainImage.Child = new System.Windows.Controls.Image
                {
                    Source = bitmapSrc,
                    Width = 90,
                    Height = 90
                };
                MainImage.BorderThickness = new Thickness(1);
                // Releases the handle from GetHicon once the BitmapSource has been built from it.
                DestroyIcon(iconHandle);
            }
            catch
            {

            }


        }

        private void MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Searches the main window's logical tree for IOpenNewWebPage implementations and passes
        /// the item to each match except this control.
        /// </summary>
        public void GoToUrl()
        {
            foreach (var dis in LogicTreeHelpers.FindLogicChildren<IOpenNewWebPage>(Application.Current.MainWindow))
            {
                if (dis != this)
                {
                    dis.OpenNewUrl(_Item);
                }
            }
        }


        /// <summary>
        /// Removes the item from WebAppManager. Only items whose apptype is not -1 also send an
        /// OpType.Remove notice to every IDiscoveryModifyNotity found in the main window's logical
        /// tree.
        /// </summary>
        public void CloseThis()
        {
            WebAppManager.instance.Remove(_Item);
            if (_Item.apptype != -1)
            {
                foreach (var dis in LogicTreeHelpers.FindLogicChildren<IDiscoveryModifyNotity>(Application.Current.MainWindow))
                {
                    dis.NotifyToControl(OpType.Remove, _Item);
                }
            }
        }

    }

    /// <summary>
    /// The caption text box stays disabled until a double-click. A dashed rectangle behind it marks
    /// hover and editing, and the rectangle's stroke turns DataRise when the name reaches MaxSize.
    /// </summary>
    class SingleBottomWidget : UserControl
    {
        public Grid BottomContentPanel;

        public TextBox txt_Name;

        /// <summary>
        /// Used as the text box MaxLength and as the limit checked again in TextChanged.
        /// </summary>
        private int MaxSize = 200;

        /// <summary>
        /// Collapsed until the pointer enters or editing starts. It is sized 112×22 to frame the
        /// 100-wide text box.
        /// </summary>
        public Rectangle shap = new Rectangle
        {
            StrokeDashArray = new DoubleCollection() { 4, 2, 4, 2 },
            StrokeThickness = 1,
            Stroke = Theme.Brushes[BrushKeys.L2],
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Visibility = Visibility.Collapsed,
            Height = 22,
            Width = 112
        };

        public WebAppItem _Item;
        public SingleBottomWidget(WebAppItem item)
        {
            _Item = item;
            InitDefault();
        }

        private void InitDefault()
        {
            if (txt_Name == null)
            {
                txt_Name = new TextBox
                {
                    MaxLength = MaxSize,
                    Text = _Item.name,
                    Tag = _Item.name,
                    IsEnabled = false,
                    BorderThickness = ThickNessHelper.zero,
                    Width = 100,
                    MinHeight = 20,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                txt_Name.SetBackgroundKey(BrushKeys.F1);
                txt_Name.SetForegroundKey(BrushKeys.C2);
                txt_Name.SetResourceReference(TextBox.CaretBrushProperty, BrushKeys.T3);
                txt_Name.TextChanged += Txt_Name_TextChanged;
                // When focus leaves, the box scrolls back to the start, so a long name shows its
                // beginning.
                txt_Name.LostKeyboardFocus += (s, e)=>
                {
                    txt_Name.ScrollToHome();
                };
            }

            if (BottomContentPanel == null)
            {
                BottomContentPanel = new Grid
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };

                Label TextPanel = new Label()
                {
                    Content = txt_Name
                };

                Grid.SetColumn(TextPanel, 0);
                Grid.SetColumn(shap, 0);
                Grid.SetRow(TextPanel, 0);
                Grid.SetRow(shap, 0);
                BottomContentPanel.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(100, GridUnitType.Star),
                });
                BottomContentPanel.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(100, GridUnitType.Star),
                });
                // The outline is added before the label so the text draws over it.
                BottomContentPanel.Children.Add(shap);
                BottomContentPanel.Children.Add(TextPanel);

                // Preview (tunnelling) events on the label start the edit on double-click and
                // commit it when focus leaves the text box inside.
                TextPanel.PreviewMouseDoubleClick += BottomContentPanel_MouseDoubleClick;
                TextPanel.PreviewLostKeyboardFocus += BottomContentPanel_LostFocus;
            }
            else
            {
                txt_Name.Text = _Item.name;
            }

            this.MouseEnter += SingleBottomWidget_MouseEnter;
            this.MouseLeave += SingleBottomWidget_MouseLeave;
            this.PreviewKeyDown += SingleBottomWidget_PreviewKeyDown;
            this.Content = BottomContentPanel;
        }
        /// <summary>
        /// On Enter, editing ends and an empty name falls back to the stored one. The text is
        /// checked by ContentSecurityTip, with its tip anchored to the text box at offset (0, 4)
        /// upward. If the check fails, editing turns back on and focus returns so the user can
        /// correct the text. If it passes, the item is renamed and persisted.
        /// </summary>
        private async void SingleBottomWidget_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                txt_Name.IsEnabled = false;
                if (string.IsNullOrEmpty(txt_Name.Text))
                {
                    txt_Name.Text = _Item.name;
                }
                var result = await ContentSecurityTip.ContentSecurityTipAsync(
                        SecurityAppId.QuickLaunch,
                        txt_Name.Text,
                        txt_Name,
                        (0, 4), DirectionType.Up);
                if (!result)
                {
                    txt_Name.IsEnabled = true;
                    txt_Name.Focus();
                    return;
                }
                _Item.name = txt_Name.Text;
                WebAppManager.instance.Update(_Item);
                shap.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps the outline visible while an edit is in progress, that is, while the box is
        /// enabled.
        /// </summary>
        private void SingleBottomWidget_MouseLeave(object sender, MouseEventArgs e)
        {
            if (txt_Name.IsEnabled == false)
                shap.Visibility = Visibility.Collapsed;
        }

        private void SingleBottomWidget_MouseEnter(object sender, MouseEventArgs e)
        {
            shap.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Moves the caret to the end, then sorts by length. Over 200 characters, the text reverts
        /// to Tag and the stroke turns DataRise. At exactly 200, the text is accepted but still
        /// shown with the DataRise stroke. Below 200, it is accepted with the normal L2 stroke. For
        /// example, deleting one character from a 200-character name brings back L2.
        /// </summary>
        private void Txt_Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
            txt_Name.SelectionStart = txt_Name.Text.Length;
            if (txt_Name.Text.Length > MaxSize)
            {
                txt_Name.Text = txt_Name.Tag.ToString();
                shap.Stroke = Theme.Brushes[BrushKeys.DataRise];
            }
            else if (txt_Name.Text.Length == MaxSize)
            {
                txt_Name.Tag = txt_Name.Text;
                txt_Name.SelectionStart = txt_Name.Text.Length;
                shap.Stroke = Theme.Brushes[BrushKeys.DataRise];
            }
            else
            {
                txt_Name.Tag = txt_Name.Text;
                shap.Stroke = Theme.Brushes[BrushKeys.L2];
            }
        }
        /// <summary>
        /// Works like the Enter commit, except that a rejected name is reset to the stored one
        /// instead of keeping the rejected text focused.
        /// </summary>
        private async void BottomContentPanel_LostFocus(object sender, RoutedEventArgs e)
        {
            txt_Name.IsEnabled = false;
            if (string.IsNullOrEmpty(txt_Name.Text))
            {
                txt_Name.Text = _Item.name;
            }
            var result = await ContentSecurityTip.ContentSecurityTipAsync(
                       SecurityAppId.QuickLaunch,
                       txt_Name.Text,
                       txt_Name,
                       (0,4), DirectionType.Up);
            if (!result)
            {
                txt_Name.IsEnabled = true;
                txt_Name.Text = _Item.name;
                return;
            }
            _Item.name = txt_Name.Text;
            WebAppManager.instance.Update(_Item);
            shap.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enables and focuses the box, puts the caret at the end, and shows the outline in a
        /// stroke colour chosen by the current length. The event is marked handled so the
        /// double-click goes no further.
        /// </summary>
        private void BottomContentPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            txt_Name.IsEnabled = true;
            txt_Name.Focus();
            BorderThickness = ThickNessHelper.zero;
            shap.Visibility = Visibility.Visible;
            txt_Name.SelectionStart = txt_Name.Text.Length;
            shap.Stroke = txt_Name.Text.Length < MaxSize ? Theme.Brushes[BrushKeys.L2] : Theme.Brushes[BrushKeys.DataRise];
            e.Handled = true;
        }


    }
}
