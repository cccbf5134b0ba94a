/*
 * Adds a grid menu entry for securities whose market passes IsProOrderOption. It resolves the
 * security's order code, then sends that code through ITradeEntryService with the GridQueryDetail
 * start type and the QuamevikQuote message type.
 */
using System.Threading.Tasks;
using Flight.Base;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class InquiryMenu : SingleSecurityMenuItem
    {
        public InquiryMenu()
            : base("SecurityGrid.QueryPrice", "")
        {
        }

        protected override bool ShouldShowMenuItem()
        {
            return !Security.IsNullOrBad(SelectedSecurity) && SelectedSecurity.Market.IsProOrderOption();
        }

        protected override async Task ExecuteActionAsync()
        {
            // The order code is awaited first because the message below needs it as its payload.
            var fullcode = await FutureHelper.GetQuamevikOrderCode(SelectedSecurity);
            AppService.GetService<ITradeEntryService>().SendMessageWithLogin(StartType.GridQueryDetail, MsgType.QuamevikQuote, fullcode);
            await Task.CompletedTask;
        }
    }
}
