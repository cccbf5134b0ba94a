/*
 * Button subclasses that mark roles in the dialogs. Only OkButton changes behaviour, setting
 * IsDefault so that Enter activates it; the others differ from Button only by type, which lets
 * styles or code tell them apart.
 */
using System.Windows.Controls;
using System.Windows;

namespace QuaviRa
{
    public class OkButton : Button
    {
        public OkButton() : base()
        {
            this.IsDefault = true;
        }
    }

    public class DialogButton : Button
    {
        public DialogButton() : base()
        {
        }
    }
    public class TransparentButton:Button
    {
        public TransparentButton() : base()
        {

        }
    }
    public class CloseButton:Button
    {
        public CloseButton():base()
        {

        }
    }
}
