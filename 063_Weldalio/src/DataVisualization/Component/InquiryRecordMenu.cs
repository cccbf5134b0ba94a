/*
 * Follows the same flow as InquiryMenu, with a different pair of values. The resolved order code
 * goes to ITradeEntryService.SendMessageWithLogin with GridQueryDetailRecord and
 * QuamevikQuoteRecord.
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
    public class InquiryRecordMenu : SingleSecurityMenuItem
    {
        public InquiryRecordMenu()
            : base("SecurityGrid.QueryPriceRecord", "")
        {
        }

        protected override bool ShouldShowMenuItem()
        {
            // Shown only for a valid security whose market passes IsProOrderOption.
            return !Security.IsNullOrBad(SelectedSecurity) && SelectedSecurity.Market.IsProOrderOption();
        }

        protected override async Task ExecuteActionAsync()
        {
            var fullcode = await FutureHelper.GetQuamevikOrderCode(SelectedSecurity);
            AppService.GetService<ITradeEntryService>().SendMessageWithLogin(StartType.GridQueryDetailRecord, MsgType.QuamevikQuoteRecord, fullcode);
            await Task.CompletedTask;
        }
    }
}
