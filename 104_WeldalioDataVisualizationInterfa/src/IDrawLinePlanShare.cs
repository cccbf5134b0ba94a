using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DrawLineTool.Model;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Sharing of line-drawing plans: what the line-drawing tool module asks of the host (self
    /// stocks, periods, share windows, names) and the handlers it sets for the host to raise.
    /// </summary>
    public interface IDrawLinePlanShare
    {
        delegate void AppliedPeriodChanged();

        delegate void OpenSherePlanManagerWindow(string marketId, string stockCode, string period);

        delegate bool UpdateSubscribedPlanDelegate(string market, string code, string periodID, long oldShareID, long newShareID);

        AppliedPeriodChanged AppliedPeriodChangedHandler { get; set; }
        OpenSherePlanManagerWindow OpenSherePlanManagerWindowHandler { get; set; }
        UpdateSubscribedPlanDelegate UpdateSubscribedPlanHandler { get; set; }

        Task<List<Security>> GetSelftStockList();
        void OpenDrawLineCommunity(Security security);
        List<PeriodInformation> GetSelectedPeriodsList(Market market);
        bool DrawLineShareEnable();
        void OpenDrawLineShareWindow(string title, string urlKey, string data, Security security);
        void OpenWebDialogWindow(string title, string urlKey, string parameters);
        string GetGarviTiaBase64Encode(byte[] bytes);
        Task<string> GetVarityCodeAsync(Security security);
        Task<string> GetVarityNameAsync(Security security);
        Task<string> GetSecurityNameAsync(Security security);
    }
}
