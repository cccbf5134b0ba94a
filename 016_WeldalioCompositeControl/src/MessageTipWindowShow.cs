/*
 * Builds MessageTipWindow instances of several types, fills in their title, content, icon key and
 * button text, and opens each one with Show. Every method therefore returns immediately without
 * waiting for the user. Auto-close is switched on only when a positive duration is given, except
 * for the global tip, which always auto-closes. The link variant of GlobalTipShow returns the Run
 * produced by the window so the caller can work with the link text. The other Run- or Button-typed
 * methods return null.
 */
using System.Linq;
using Weldalio.UI.StandardWindows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 消息提示窗显示
    /// </summary>
    public class MessageTipWindowShow
    {

        public static void Show(MessageTipWindowViewModel viewModel, MessageTipWindowType tipWindow = MessageTipWindowType.DefaultValid)
        {
            // The view model is passed unchanged to the window constructor, and the window is
            // shown non-modally.
            MessageTipWindow win = new MessageTipWindow(tipWindow, viewModel);
            win.Show();
        }

        public static Run GlobalTipShow(string message,string tipIconKey = "DrawingGroup.Warning", string linkMess = null, int durationTime = 3)
        {
            // Forwards with the Default position, so the tip is not tied to the active window.
            return GlobalTipShow(message, tipIconKey, linkMess, TipShowPosEnum.Default, durationTime);
        }

        /// <summary>
        /// As above; ShowOnEditor puts the tip over the application's active window (the editor the user works in)
        /// instead of the work-area corner.
        /// </summary>
        public static Run GlobalTipShow(string message, string tipIconKey, string linkMess, TipShowPosEnum showPos, int durationTime = 3)
        {
            Run linkRun = null;
            MessageTipWindow win;
            // A non-null link text selects the Command window type; only null selects the plain
            // Default type.
            if (linkMess != null)
            {
                win = new MessageTipWindow(MessageTipWindowType.Command, null);
                win.ContentPart1 = linkMess;
                win.HyperlinkLocation = HyperlinkLocation.Middle;
                // GetLinkRunText is called only after ContentPart1 and HyperlinkLocation are set,
                // and its Run becomes this method's return value.
                linkRun = win.GetLinkRunText();
            }
            else
            {
                win = new MessageTipWindow(MessageTipWindowType.Default, null);
            }
            win.Title = message;
            win.IconGeometryKey = tipIconKey;
            win.DurationTime = durationTime;
            // Global tips always auto-close, using durationTime with a default of 3.
            win.IsAutoClose = true;
            if (showPos == TipShowPosEnum.ShowOnEditor && System.Windows.Application.Current != null)
            {
                // When no window is active, FirstOrDefault yields null and PlacementWindow is set
                // to null.
                win.PlacementWindow = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().FirstOrDefault(w => w.IsActive);
            }
            win.Show();
            return linkRun;
        }

        public static void DefaultShow(string title, string message, string leftBtnText = "确认", string rightBtnText = "取消", string tipIconKey = "DrawingGroup.Warning", int durationTime = 0)
        {
            MessageTipWindow win = new MessageTipWindow(MessageTipWindowType.DefaultValid, null);
            win.ContentPart1 = message;
            win.Title = title;
            win.IconGeometryKey = tipIconKey;
            // A zero or negative duration leaves IsAutoClose and DurationTime at the window's own
            // values.
            if (durationTime > 0)
            {
                win.IsAutoClose = true;
                win.DurationTime = durationTime;
            }
            win.LeftButtonText = leftBtnText;
            win.RightButtonText = rightBtnText;
            win.Show();
        }

        public static void NoBtnShow(string title,string message, string tipIconKey = "DrawingGroup.Warning", int durationTime = 0)
        {
            MessageTipWindow win = new MessageTipWindow(MessageTipWindowType.NoValid, null);
            win.ContentPart1 = message;
            win.Title = title;
            win.IconGeometryKey = tipIconKey;
            if (durationTime > 0)
            {
                win.IsAutoClose = true;
                win.DurationTime = durationTime;
            }
            win.Show();
        }

        /// <summary>
        /// 可有链接的信息推送提示窗
        /// </summary>
        public static Run InforPushShow(string title, string noLinkText, string linkText, int durationTime = 0)
        {
            // The text without the link goes into ContentPart1 and the link text into
            // ContentPart2. The method returns null.
            MessageTipWindow win = new MessageTipWindow(MessageTipWindowType.InforPush, null);
            win.ContentPart1 = noLinkText;
            win.ContentPart2 = linkText;
            win.Title = title;
            if (durationTime > 0)
            {
                win.IsAutoClose = true;
                win.DurationTime = durationTime;
            }
            win.Show();
            return null;
        }

        /// <summary>
        /// 消息推送提示框（没有链接的版本）
        /// </summary>
        public static Button InforPushShow(string title,  string contentText, int durationTime = 0,string btnText="前往查看")
        {
            // Uses the InforPush4 type, with btnText as the left button label. The method returns
            // null.
            MessageTipWindow win = new MessageTipWindow(MessageTipWindowType.InforPush4, null);
            win.ContentPart1 = contentText;
            win.LeftButtonText = btnText;
            win.Title = title;
            if (durationTime > 0)
            {
                win.IsAutoClose = true;
                win.DurationTime = durationTime;
            }
            win.Show();
            return null;
        }
    }
}
