/*
 * Builds a WPF Label that is centered horizontally with zero padding, takes its content as given
 * and gets its font size and foreground from resource keys.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    internal class WeldalioLabelHelper
    {
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="content"></param>
        /// <param name="fontKeys"></param>
        /// <param name="forgroundKeys"></param>
        /// <returns></returns>
        public static Label CreateLabel(object content, string fontKeys, string forgroundKeys)
        {
            var label = new Label
            {
                Content = content,
                HorizontalAlignment = HorizontalAlignment.Center,
                Padding = ThickNessHelper.zero
            };
            label.SetFontSizeKey(fontKeys);
            // A resource reference, unlike a copied value, lets the foreground follow later
            // changes to the resource under that key.
            label.SetResourceReference(Control.ForegroundProperty, forgroundKeys);
            return label;
        }
    }
}
