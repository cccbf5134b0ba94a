using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI.StandardWindows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The user's block dialogs (new block, the "no more blocks" tip) over the window that
    /// asks for them.
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>
        /// The new-block dialog (<see cref="CreateNewBlockCtrl"/>), offering the given name or the
        /// next free default; the block it made, or <c>Blocks.bad</c> when it was cancelled.
        /// </summary>
        public static Block ShowCreateNewBlockWindow(this Window parentWindow, string blockName = null)
        {
            var ctrl = string.IsNullOrEmpty(blockName) ? new CreateNewBlockCtrl() : new CreateNewBlockCtrl(blockName);
            return ShowBlockDialog(ctrl, parentWindow);
        }

        /// <summary>Tells the user that no more blocks can be made (the block manager's MaxCount is reached).</summary>
        public static void ShowMaxBlockTip(this Window parentWindow)
        {
            var tip = new DialogWindow(DialogWindowType.Normal, new DialogWindowViewModel { ContentText = "超出最大板块数量", RightButtonText = string.Empty });
            SetOwner(tip, parentWindow);
            tip.ShowDialog();
        }

        private static Block ShowBlockDialog(CreateNewBlockCtrl ctrl, Window parentWindow)
        {
            SetOwner(ctrl.ReNameWindow, parentWindow);
            return ctrl.ReNameWindow.ShowDialog() == StandardDialogResult.Yes ? ctrl.Block : Blocks.bad;
        }

        private static void SetOwner(Window dialog, Window parentWindow)
        {
            if (parentWindow != null && parentWindow.IsLoaded)
            {
                dialog.Owner = parentWindow;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
