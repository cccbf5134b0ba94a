/*
 * Builds WPF buttons whose label comes either from a resource key or from literal text. Each maker
 * creates its button, takes the label from the key when one is given, and otherwise uses the name,
 * which defaults to empty.
 */
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.CoreEx.controls {
    public static class Makers {
        /// <summary>
        /// 创建标准按钮
        /// </summary>
        public static Button MakeNomalButton(string name = "", string content_key = "") {
            // The height is fixed at 22 with 7 of padding on each side, and the width follows the
            // content.
            var nBtn = new Button { Height = 22, Padding = new Thickness(7, 0, 7, 0), FontSize = 13 };
            // A non-empty key takes priority, so when both are passed the name is ignored.
            if (!string.IsNullOrEmpty(content_key)) {
                // Because this is a resource reference, the label updates whenever the resource
                // behind the key changes.
                nBtn.SetResourceReference(ContentControl.ContentProperty, content_key);
            } else {
                nBtn.Content = name;
            }
            return nBtn;
        }

        /// <summary>
        /// 创建确认按钮
        /// </summary>
        public static OkButton MakeOkButton(string name="", string content_key="") {
            // Unlike the other makers, this one sets no size, padding or font here.
            var nBtn = new OkButton();

            if (!string.IsNullOrEmpty(content_key))
            {
                nBtn.SetResourceReference(ContentControl.ContentProperty, content_key);
            }
            else
            {
                nBtn.Content = name;
            }

            return nBtn;

        }

        /// <summary>
        /// 创建无背景色的确认按钮
        /// </summary>
        public static Button MakeOkBtnWithNoColor(string name = "", string content_key = "") {
            // MinWidth 80 keeps short labels from narrowing the button.
            var nBtn = new Button { MinWidth =80,Height = 28, Padding = new Thickness(14, 0, 14, 0), FontSize = 13 };
            if (!string.IsNullOrEmpty(content_key)) {
                nBtn.SetResourceReference(ContentControl.ContentProperty, content_key);
            } else {
                nBtn.Content = name;
            }
            return nBtn;
        }


    }
}
