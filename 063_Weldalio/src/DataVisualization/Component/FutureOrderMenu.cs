/*
 * Adds a grid menu entry that converts a single valid security with ToDto and hands it to
 * IFutureOrderHelperService.WarnShowFutureWin, then reports the action.
 */
using System.Threading.Tasks;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface.Rpc;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class FutureOrderMenu : SingleSecurityMenuItem
    {
        public FutureOrderMenu()
            : base("LeftListWidget.Order", "")
        {
        }

        protected override bool ShouldShowMenuItem()
        {
            // Hidden for null or bad securities, and also for securities that
            // SecurityHelper.IsForbidQuamevikOrder rejects.
            return !Security.IsNullOrBad(SelectedSecurity)  && !SecurityHelper.IsForbidQuamevikOrder(SelectedSecurity);
        }

        protected override async Task ExecuteActionAsync()
        {
            var service = AppService.GetService<IFutureOrderHelperService>();
            service.WarnShowFutureWin(SelectedSecurity.ToDto());
            Weldalio.Sdk.BratenorControl.SendActionInPage(24916, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "右键", "下单" });
            await Task.CompletedTask;
        }
    }
}
