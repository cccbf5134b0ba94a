/*
 * A Button subclass with no added behaviour; its constructor only calls the base.
 */
using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    public class TransparentCloseButton : Button
    {
        public TransparentCloseButton() : base()
        {
        }
    }
}
