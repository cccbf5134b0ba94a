using System.Linq;
using System.Windows;
using Weldalio.Context;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Shows the default mild tip beside a control with a text given as is (not a resource key).
    /// </summary>
    public static class TipControlExtension
    {
        /// <summary>
        /// Opens the tip on the given side of the target, shifted by the offset (none when missing),
        /// and returns it so that the caller can close or move it.
        /// </summary>
        public static MildTip ShowDefaultTipByText(this FrameworkElement targetUI, DirectionType direction, TipIconType tipIconType, string text,
            (double x, double y)? offset = null, BubbleCloseType closeType = BubbleCloseType.OnTimeout)
        {
            var tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                Text = text,
                TipTypeKey = tipIconType,
                CloseType = closeType,
                Offset = offset ?? (0d, 0d),
            };
            tip.OpenTip();
            return tip;
        }

        /// <summary>
        /// The same tip with its text read from the application's string resource of that key.
        /// </summary>
        public static MildTip ShowDefaultTip(this FrameworkElement targetUI, DirectionType direction, TipIconType tipIconType, string textKey,
            (double x, double y)? offset = null, BubbleCloseType closeType = BubbleCloseType.OnTimeout)
        {
            var tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                TipTypeKey = tipIconType,
                CloseType = closeType,
                Offset = offset ?? (0d, 0d),
            };
            tip.SetTextKey(textKey);
            tip.OpenTip();
            return tip;
        }

        /// <summary>
        /// Shows a security's sticky notes in a bubble (the name cells' note marker, the mini bar's mark): titled with
        /// the note's own title where it shows one, else the security's name; each note as its time stamp over its
        /// text, oldest first. A missing note shows nothing.
        /// </summary>
        public static void ShowNote(this BubbleWrapper bubble, SecurityStickyNote note, string securityName)
        {
            if (bubble == null || note == null)
                return;
            bubble.SetTitle(note.TitleVisible && !string.IsNullOrEmpty(note.Title) ? note.Title : securityName);
            bubble.SetText(string.Join("\n", note.StickyNotes.Select(it => string.IsNullOrEmpty(it.TimeStamp) ? it.Content : it.TimeStamp + "\n" + it.Content)));
            bubble.Show();
        }
    }
}
