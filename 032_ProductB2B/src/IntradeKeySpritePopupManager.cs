/*
 * Shows a top-level popup holding the key sprite content beneath a caller-given rectangle, and
 * turns the content's two events into trading commands. SetText opens the popup. Each event
 * handler acts only while the popup is open, so one opening yields at most one command.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
namespace Product.B2B
{
    public class IntradeKeySpritePopupManager
    {
        private IntradeKeySpriteContent KeySprite { get; }

        private TopMostPopup Popup { get; } = new TopMostPopup()
        {   
            IsActiovePop = false,
            Topmost = false,
            AllowsTransparency = false,

        };

        public IntradeKeySpritePopupManager()
        {
            KeySprite = new IntradeKeySpriteContent();
            // Both handlers are attached once here; each returns early while the popup is closed.
            KeySprite.SetXiadanKeySprite += SetXiadanKeySprite;
            KeySprite.SetXiadanFocus += SetXiadanFocus;
            Popup.Placement = PlacementMode.Bottom;
            Popup.StaysOpen = false;
            Popup.Child = KeySprite;
        }

        public void SetText(string text, int index, Rect rect)
        {
            // A second call while the popup is open is ignored, so the first call's text and
            // rectangle stay until it closes; blank or null text never opens it.
            if (Popup.IsOpen || string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            // Focus goes to the main window before opening; with StaysOpen false, clicking outside
            // closes the popup without raising either event.
            Application.Current.MainWindow.Focus();
            Popup.PlacementRectangle = rect;
            Popup.IsOpen = true;
            KeySprite.SetText(text, index);
        }

        private void SetXiadanFocus()
        {
            if (!Popup.IsOpen) return;
            var handle = trader_instance.instance.handle_xiadan;
            // XD_FOCUS is sent only when that window is active, but the popup closes either way.
            if (IntradeUtility.IsActiveWindow(handle))
            {
                trade_commands.instance.FastCallXiadanSingle(
                    "XD_FOCUS",
                    string.Empty,
                    string.Empty,
                    false,
                    true,
                    true,
                    false,
                    handle,
                    "0");
            }
            Popup.IsOpen = false;
        }

        private void SetXiadanKeySprite(Security sec)
        {
            if (!Popup.IsOpen || Security.IsNullOrBad(sec))
            {
                return;
            }
            (trade_commands.instance as TradeCommandsB2B).SendCallKeySprite(sec);
            Popup.IsOpen = false;
        }



    }
}
