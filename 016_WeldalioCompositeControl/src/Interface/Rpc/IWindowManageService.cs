using System.Threading.Tasks;
using Weldalio.Sdk;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The program's windows as web pages and other callers open them.
    /// </summary>
    public interface IWindowManageService
    {
        /// <summary>Opens the indicator manager on a page, period and security, at an indicator.</summary>
        Task ShowIndicatorWinAsync(string pageName, PeriodDto period, string indicatorId, IndicatorManagerBtnListDto indicatorBtnList,
            IndicatorManagerFromType fromType, SecurityDto security);
    }
}
