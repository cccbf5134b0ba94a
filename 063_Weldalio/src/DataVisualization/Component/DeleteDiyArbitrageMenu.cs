/*
 * Adds a grid menu entry, shown whenever anything is selected, that deletes every selected custom
 * arbitrage contract in one awaited call. It then passes a fixed action number and two label
 * strings to SendActionInPage.
 */
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.UI;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using BratenorControl = Weldalio.Sdk.BratenorControl;

namespace Weldalio.DataVisualization.Component
{
    public  class DeleteDiyArbitrageMenu : BaseSecurityGridMenuItem
    {
        public DeleteDiyArbitrageMenu()
            : base("DiyArbitrage.Delete", "")
        {
        }

        protected override bool ShouldShowMenuItem()
        {
            return SelectedSecurities.Any();
        }

        protected override async Task ExecuteActionAsync()
        {
            await DiyArbitrageContractManager.DeleteDiyArbitrageRange(SelectedSecurities);
            // Runs only after the deletion has completed; if the deletion throws, nothing is
            // reported.
            BratenorControl.SendActionInPage(25147, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "自定义套利", "删除" });
        }
    }
}
