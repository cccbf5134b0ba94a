/*
 * Stacks an up icon over a down icon and turns a left click on either one into the single Click
 * event, so the owner reacts to both directions through one handler.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.StockWarn
{
    public class TextBoxNumControl : DockPanel
    {
        /// <summary>
        /// isUp is true for a click on the top icon and false for the bottom one. Nothing is raised
        /// when Click has no subscribers.
        /// </summary>
        public delegate void ClickHandler(bool isUp);

        public event ClickHandler Click;

        public TextBoxNumControl()
        {
            Margin = new Thickness(4, 1, 4, 1);
            LastChildFill = false;
            var imgUp = new WeldalioIcon("DrawingGroup.Up") { SizePattern = IconSizePattern.Custom };
            imgUp.MouseLeftButtonDown += ImgUp_MouseLeftButtonDown;

            var imgDown = new WeldalioIcon("DrawingGroup.Down") { SizePattern = IconSizePattern.Custom };
            imgDown.MouseLeftButtonDown += ImgDown_MouseLeftButtonDown;

            this.AddChild(imgUp, Dock.Top);
            this.AddChild(imgDown, Dock.Bottom);
        }

        private void ImgDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(false);
        }

        private void ImgUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(true);
        }
    }
}
