/*
 * Defines a UserControl with group and popup flags, plus a static helper that styles a Label. The
 * helper applies the C4 foreground brush and shows a hand cursor while the mouse is over the
 * label. On leave it restores the cursor the label had when the helper ran.
 */
using Weldalio.Sdk;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    public class SetItem : UserControl
    {

        private RoutedEventHandler CheckEventHandler;
        public int GropuType { get; set; }

        public bool IsSubscrip { get; set; }
        public bool IsPopuWindow { get; set; }

        public static void InitControl(Label Obj)
        {
            Obj.SetForegroundKey(UI.BrushKeys.C4);
            var OldCursor = Obj.Cursor;

            Obj.MouseEnter += async (sender, e) =>
            {
                Obj.Cursor = Cursors.Hand;
            };

            Obj.MouseLeave += async (sender, e) =>
            {
                Obj.Cursor = OldCursor;
            };
        }
    }
}
