/*
 * Small WPF controls: a panel that places all its children on one spot and sizes itself to the
 * largest of them, two radio buttons that take their font size and content from resource keys, and
 * two buttons whose content can come from a resource key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public class SimplePanel : Panel
    {
        // Measure the child controls' size.
        protected override Size MeasureOverride(Size availableSize)
        {
            // Width and height are maximised separately: children of 50x20 and 30x40 give 50x40.
            // With no children the result is 0x0.
            Size curSize = new Size();

            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    // Measure child sizes.
                    child.Measure(availableSize);

                    curSize.Width = System.Math.Max(curSize.Width, child.DesiredSize.Width);
                    curSize.Height = System.Math.Max(curSize.Height, child.DesiredSize.Height);
                }
            }

            // Return result to perform layout.
            return curSize;
        }


        // Arrange each child at upper-left.
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                // Each child gets the whole final rectangle at (0,0), so the children overlap and
                // later ones in the collection are drawn over earlier ones.
                child?.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }
    }

    /// <summary>
    /// TradeBuyButton
    /// </summary>
    public class TradeBuyButton : RadioButton
    {
        /// <summary>
        /// The font size follows the "FontSize.Normal" resource; the button is left out of Tab
        /// navigation and gets 7 units of padding on the left and right.
        /// </summary>
        public TradeBuyButton() 
        {
            SetResourceReference(FontSizeProperty, "FontSize.Normal");
            IsTabStop = false;
            Padding = new System.Windows.Thickness(7, 0, 7, 0);
        }

        private string _ContentKey = string.Empty;

        /// <summary>
        /// The setter stores the key and binds Content to that resource; the getter returns the
        /// key, not the content. Button.ContentProperty is ContentControl's property, so it applies
        /// to a RadioButton.
        /// </summary>
        public string ContentKey
        {
            get 
            {
                return this._ContentKey;
            }
            set
            {
                this._ContentKey = value;
                SetResourceReference(Button.ContentProperty, value);
            }
        }

    }

    /// <summary>
    /// TradeSellButton
    /// </summary>
    public class TradeSellButton : RadioButton
    {
        /// <summary>
        /// Set up the same way as TradeBuyButton.
        /// </summary>
        public TradeSellButton() 
        {
            SetResourceReference(FontSizeProperty, "FontSize.Normal");
            IsTabStop = false;
            Padding = new System.Windows.Thickness(7, 0, 7, 0);
        }

        private string _ContentKey = string.Empty;

        public string ContentKey
        {
            get
            {
                return this._ContentKey;
            }
            set
            {
                this._ContentKey = value;
                SetResourceReference(Button.ContentProperty, value);
            }
        }

    }

    /// <summary>
    /// OkBuyButton
    /// </summary>
    public class OkBuyButton : Button
    {
        /// <summary>
        /// A call with no arguments binds to this constructor rather than the one with an optional
        /// argument, and makes the button the default one that Enter activates.
        /// </summary>
        public OkBuyButton() : base()
        {
            this.IsDefault = true;
        }

        /// <summary>
        /// Runs only when an argument is passed. An empty or null key leaves Content unset, and
        /// this constructor does not set IsDefault.
        /// </summary>
        public OkBuyButton(string content_key  = "") : base()
        {
            if (!string.IsNullOrEmpty(content_key))
            {
                ContentControlExtension.SetContentKey(this, content_key);
            }
        }
    }

    /// <summary>
    /// OkSellButton
    /// </summary>
    public class OkSellButton : Button
    {
        public OkSellButton() : base()
        {
            this.IsDefault = true;
        }

        public OkSellButton(string content_key = "") : base()
        {
            if (!string.IsNullOrEmpty(content_key))
            {
                ContentControlExtension.SetContentKey(this, content_key);
            }
        }
    }
}
