/*
 * Hosts the chips distribution widget in a borderless, owned, non-resizable window that sits
 * beside a parent element. The window is placed just right of the parent and 52 units below its
 * top. It is as tall as the parent minus 52 and about one fifth of the parent's width, narrowed to
 * the screen space left of the parent's right edge. ChipRegisterEvent wires the parent's
 * SizeChanged and the main window's LocationChanged so the window follows both. The widget's close
 * button hides the window and unwires those handlers again.
 */
namespace Weldalio.Widgets
{
    using System;
    using Weldalio.UI;
    using System.Windows;
    using System.Windows.Ink;
    using System.Windows.Media;
    using Weldalio.Sdk;
    using Weldalio.Core;
    using Weldalio.Sdk.Misc;
    using System.Windows.Controls;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Controls;
    using System.Windows.Media.Effects;
    using Weldalio.Core.DataModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Linq;
    using Weldalio.UI.Controls;

    class ChipContainer
    {
        FrameworkElement parent;
        public WeldalioWindow chipWindow;
        public Widget chipWidget;
        private WeldalioFollowPopup chipPopup;
        double parentWidth;
        double parentHeight;
        /// <summary>
        /// The parent must be stored before MakeChipBlurryWindow runs, because that method reads it
        /// to copy the security.
        /// </summary>
        public ChipContainer(FrameworkElement parent)
        {
            parentWidth = parent.ActualWidth;
            parentHeight = parent.ActualHeight;
            this.parent = parent;
            chipWindow = MakeChipBlurryWindow();
        }
        /// <summary>
        /// Also assigns the chipWidget field as a side effect. Setting isNeedClose makes the chip
        /// series reserve space for and draw a close button. The blur panel samples the main
        /// window's content as its background.
        /// </summary>
        public WeldalioWindow MakeChipBlurryWindow()
        {
            WeldalioWindow chipWindow = new WeldalioWindow(false,false);
            chipWindow.HideCaptionBar();
            chipWidget = ModuleHost.CreateWidget(WidgetKeys.ChipsDistribution);
            (chipWidget as ISecuritySettable).security = (parent as ISecuritySettable)?.security;
            chipWidget.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            chipWidget.SetBackgroundKey(BrushKeys.Transparent);
            (chipWidget as ChipsDistrbutionWidget).main_canvas._series.isNeedClose = true;
            (chipWidget as ChipsDistrbutionWidget).main_canvas.CloseBtnClick += () => {
                this.chipWindow.Hide();
                ChipRegisterEvent(false);
            };
            var dropWindow = new BlurryUserControl();
            dropWindow.MinWidth = 200;
            dropWindow.MaxWidth = 400;
            dropWindow.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            dropWindow.BorderThickness = new Thickness(0);
            dropWindow.Magnification = 0.25;
            dropWindow.BlurRadius = 5;
            dropWindow.Content = chipWidget;
            dropWindow.BlurContainer = System.Windows.Application.Current.MainWindow.Content as UIElement;
            dropWindow.MinWidth = 200;
            dropWindow.MaxWidth = 400;
            chipWindow.Content = dropWindow;
            chipWindow.MinWidth = 200;
            chipWindow.MaxWidth = 400;
            chipWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            chipWindow.ShowInTaskbar = false;
            chipWindow.Owner = System.Windows.Application.Current.MainWindow;
            chipWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            return chipWindow;
        }

        /// <summary>
        /// Adds screen widths in AllScreens order and stops at the first screen whose X range
        /// strictly contains pointX, giving that screen's right edge when screens are laid out left
        /// to right from 0. For example, with two 1920-wide screens and pointX 2500, the first
        /// screen gives 1920 but doesn't contain the point, and the second gives 3840 and does. A
        /// point on no screen, or exactly on an edge, gets the sum of all widths.
        /// </summary>
        double CalcMaxWidth(double pointX)
        {
            double max = 0;
            foreach (Screen s in System.Windows.Forms.Screen.AllScreens)
            {
                max += s.Bounds.Width;
                if (pointX > s.Bounds.X)                
                    if (pointX < s.Bounds.X + s.Bounds.Width)                    
                       return max;                
            }
            return max;
        }
        /// <summary>
        /// The window width starts at parent width / 5 and is reduced to the space between the
        /// parent's right edge and the screen's right edge. At scale 1, a parent at X 100 and 1700
        /// wide on a 1920 screen gives 340, limited by 1920 - 100 - 1700 = 120.
        /// </summary>
        public void SizeChangedNotifyWindow(object sender, SizeChangedEventArgs args)
        {
            parentWidth = parent.ActualWidth;
            parentHeight = parent.ActualHeight;
            double width = parentWidth / 5;
            // Math.Abs keeps the height non-negative when the parent is shorter than 52.
            chipWindow.Height = Math.Abs(parentHeight - 52);
            (chipWindow.Content as BlurryUserControl).Height = chipWindow.Height;
            try
            {
                // PointToScreen throws when the parent isn't attached to a presentation source;
                // the catch only logs, leaving the previous size and position.
                var product = parent.PointToScreen(new System.Windows.Point(0, 0));
                var maxBounds = CalcMaxWidth(product.X + parentWidth);
                var virtualWidth = maxBounds / OS.dpi_scale - product.X / OS.dpi_scale - parentWidth;
                if (virtualWidth > 0)
                {
                    width = Math.Min(width, virtualWidth);
                }
                                
                chipWindow.Width = Math.Abs(width);
                (chipWindow.Content as BlurryUserControl).Width = Math.Abs(width);
                // Repositions after resizing because the left edge depends on the freshly cached
                // parentWidth.
                LocationChangedNotifyWindow(sender, args);
            }
            catch
            {
                Weldalio.Core.Protocols.Logger.Error("筹码window计算位置出错", true);
            }
        }

        /// <summary>
        /// PointToScreen returns device pixels, so the point is divided by OS.dpi_scale before
        /// adding parentWidth and the 52 offset, which are in layout units.
        /// </summary>
        void LocationChangedNotifyWindow(object sender, EventArgs args)
        {
            var product = parent.PointToScreen(new System.Windows.Point(0, 0));            
            product.X /= OS.dpi_scale;
            product.Y /= OS.dpi_scale;
            product.X += parentWidth;
            product.Y += 52;
            chipWindow.Left = product.X;
            chipWindow.Top = product.Y;
        }

        /// <summary>
        /// Each register call adds the handlers again, so register and unregister calls must be
        /// paired to avoid duplicate updates.
        /// </summary>
        public void ChipRegisterEvent(bool isRegister = true)
        {
            if (isRegister)
            {
                parent.SizeChanged += SizeChangedNotifyWindow;
                System.Windows.Application.Current.MainWindow.LocationChanged += LocationChangedNotifyWindow;
            }
            else
            {
                parent.SizeChanged -= SizeChangedNotifyWindow;
                System.Windows.Application.Current.MainWindow.LocationChanged -= LocationChangedNotifyWindow;
            }
        }
    }
}
