/*
 * Shows the small label attached to a price warning line: a bell icon, an optional condition text,
 * the price and a lock or unlock icon, laid out left to right in a DockPanel. Clicking the unlock
 * or lock icon writes DrawLineTools_instance.instance.LockWarningLine, a flag kept outside this
 * panel, and Refresh reads that flag back before choosing which icon to show. Refresh also stores
 * the warn it is given, picks the text and resizes the panel to fit what is visible.
 */
using System;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

// The warn is the stock-warn controller's (WarnController): its condition types, states and
// bell notices, as GraphicsWarnLine names them.
using WarnData = Weldalio.Sdk.StockWarn.WarnData;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using WarnStatus = Weldalio.Sdk.Warn.WarnStatus;
using AlertEventArgs = Weldalio.Sdk.StockWarn.AlertEventArgs;

namespace Weldalio.Widgets
{
    /// <summary>
    /// UserControl whose Content is the DockPanel; every Refresh with a non-null warn recomputes
    /// its Width.
    /// </summary>
    public class warning_panel : UserControl
    {
        string img_lock_path;
        string img_unlock_path;
        string img_bell_path;

        Image btnLock;
        Image btnUnlock;
        Image btnBell;

        /// <summary>
        /// Last non-null warn passed to Refresh, together with its showWhole flag.
        /// </summary>
        public WarnData _warnData;
        public bool _lastShowWhole;

        private DockPanel panel;
        private Label labTag;
        private Label labPrice;

        public warning_panel()
        {
            img_lock_path = "Weldalio.Widgets.Charting.Resources.lock.png";
            img_unlock_path = "Weldalio.Widgets.Charting.Resources.unlock.png";
            img_bell_path = "Weldalio.Widgets.Charting.Resources.bell.png";

            panel = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false,
            };
            labTag = new Label()
            {
                FontSize = 12,
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };

            labPrice = new Label()
            {
                FontSize = 12,
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };

            // Starting size; Refresh replaces the 180-pixel width with one measured from the
            // contents.
            Height = 16;
            Width = 180;

            BorderThickness = new Thickness(1);
            ContentControlExtension.SetBorderBrushKey(this, BrushKeys.L2);

            Content = panel;

            // Children are added in display order: bell, tag, price, unlock, lock.
            btnBell = create_imgae(img_bell_path);
            panel.Children.Add(btnBell);

            ContentControlExtension.SetBackgroundKey(labTag, BrushKeys.Transparent);
            ContentControlExtension.SetForegroundKey(labTag, BrushKeys.C2);
            // Replaces the initializer's 12; Refresh measures the tag with this size of 10.
            labTag.FontSize = 10;
            panel.Children.Add(labTag);

            ContentControlExtension.SetBackgroundKey(labPrice, BrushKeys.Transparent);
            ContentControlExtension.SetForegroundKey(labPrice, BrushKeys.C1);
            labPrice.FontSize = 10;
            panel.Children.Add(labPrice);

            // Both lock icons are 11×11; the lock starts hidden, showing the unlocked state until
            // Refresh reads the shared flag.
            btnLock = create_imgae(img_lock_path);
            btnLock.Width = 11;
            btnLock.Height = 11;
            btnUnlock = create_imgae(img_unlock_path);
            btnUnlock.Width = 11;
            btnUnlock.Height = 11;
            panel.Children.Add(btnUnlock);

            btnLock.Visibility = Visibility.Hidden;
            panel.Children.Add(btnLock);

            btnUnlock.MouseLeftButtonDown += BtnUnlock_MouseLeftButtonDown;
            btnLock.MouseLeftButtonDown += BtnLock_MouseLeftButtonDown;
        }

        /// <summary>
        /// Unlike the button loaders, this never returns null: the Image is built first around an
        /// empty BitmapImage, so a missing or failing resource still gives a 16×16 Image, which the
        /// constructor relies on when it sets Width on btnLock and btnUnlock.
        /// </summary>
        public Image create_imgae(string img_path)
        {
            BitmapImage bitmapImage = new BitmapImage();
            Image image = new Image()
            {
                Source = bitmapImage,
                Width = 16,
                Height = 16,
                VerticalAlignment = VerticalAlignment.Center,
            };
            try
            {
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(img_path);
                if (manifestResourceStream == null)
                {
                    return image;
                }

                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = manifestResourceStream;
                bitmapImage.EndInit();
                manifestResourceStream.Dispose();
                manifestResourceStream.Close();
            }
            catch (Exception e)
            {
            }

            return image;
        }

        /// <summary>
        /// Clicking the unlock icon locks: it swaps to the lock icon and sets the shared flag, and
        /// the lock icon's handler undoes both.
        /// </summary>
        private void BtnUnlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btnUnlock.Visibility = Visibility.Hidden;
            btnLock.Visibility = Visibility.Visible;
            DrawLineTools_instance.instance.LockWarningLine = true;
        }

        private void BtnLock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btnUnlock.Visibility = Visibility.Visible;
            btnLock.Visibility = Visibility.Hidden;
            DrawLineTools_instance.instance.LockWarningLine = false;
        }

        /// <summary>
        /// A null warnData leaves the panel unchanged. The lock flag is applied first, but the
        /// final else branch below hides both lock icons again, so they show only alongside a
        /// condition tag.
        /// </summary>
        public void Refresh(WarnData warnData, bool showWhole, bool isMove = false, double movePrice = 0)
        {
            if (warnData == null)
            {
                return;
            }

            _warnData = warnData;
            _lastShowWhole = showWhole;
            if (DrawLineTools_instance.instance.LockWarningLine)
            {
                btnUnlock.Visibility = Visibility.Hidden;
                btnLock.Visibility = Visibility.Visible;
            }
            else
            {
                btnUnlock.Visibility = Visibility.Visible;
                btnLock.Visibility = Visibility.Hidden;
            }

            string tagStr = string.Empty;
            // The tag appears only for an open warn of type GJXD or GJSZ while showWhole is true
            // and isMove is false; each of the two types gets its own text.
            if (warnData.warnType == WarnType.GJXD &&
                warnData.WarnStatus == WarnStatus.Open &&
                showWhole &&
                !isMove)
            {
                labTag.Visibility = Visibility.Visible;
                tagStr = "  价格下跌到";
            }

            else if (warnData.warnType == WarnType.GJSZ &&
                     warnData.WarnStatus == WarnStatus.Open &&
                     showWhole &&
                     !isMove)
            {
                labTag.Visibility = Visibility.Visible;
                tagStr = "  价格上涨到";
            }
            else
            {
                labTag.Visibility = Visibility.Hidden;
                btnUnlock.Visibility = Visibility.Hidden;
                btnLock.Visibility = Visibility.Hidden;
            }

            labTag.Content = tagStr;
            // While moving, movePrice replaces the stored value, e.g. isMove with movePrice 12.5
            // shows " 12.5  " whatever warnData.value holds.
            labPrice.Content = " " + (isMove ? movePrice.ToString() : warnData.value) + "  ";
            var tagSize = Theme.Fonts.MakeFormattedText(tagStr, labTag.Foreground, labTag.FontSize);
            var priceSize = Theme.Fonts.MakeFormattedText(labPrice.Content.ToString(), labPrice.Foreground,
                labPrice.FontSize);
            // Width adds the 16-pixel bell, the measured tag and price texts, each visible lock
            // icon at 11, and 10 spare; e.g. a moving line with a 30-pixel price text gives 16 +
            // 30 + 10 = 56.
            this.Width = btnBell.Width +
                         (labTag.Visibility == Visibility.Visible ? tagSize.Width : 0) +
                         priceSize.Width +
                         (btnUnlock.Visibility == Visibility.Visible ? btnUnlock.Width : 0) +
                         (btnLock.Visibility == Visibility.Visible ? btnLock.Width : 0) + 10;
        }
    }
}
