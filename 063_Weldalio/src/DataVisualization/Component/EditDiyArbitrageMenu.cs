/*
 * Adds a grid menu entry, shown for a single valid security, that first reports the action through
 * SendActionInPage. It then opens the custom arbitrage edit window in Modify mode for that
 * security.
 */
using System.Threading.Tasks;
using System.Windows;
using Weldalio.BusinessModule;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.DataVisualization.Component
{
    public class EditDiyArbitrageMenu : SingleSecurityMenuItem
    {
        public EditDiyArbitrageMenu()
            : base("DiyArbitrage.Modify", "")
        {
        }

        protected override bool ShouldShowMenuItem()
        {
            return !Security.IsNullOrBad(SelectedSecurity);
        }

        protected override async Task ExecuteActionAsync()
        {
            BratenorControl.SendActionInPage(25147, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "自定义套利", "编辑" });
            // Window.GetWindow(this) returns the window that hosts this menu item, and that window
            // becomes the owner of the edit window.
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(Window.GetWindow(this), DiyArbitrageOperation.Modify, SelectedSecurity);
            await Task.CompletedTask;
        }

    }
}
