using System.Threading.Tasks;
using Weldalio.CompositeControl;
using Weldalio.Sdk;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The program's IWindowManageService: hands the calls on to the window managers, with the
    /// transfer forms turned back into the models.
    /// </summary>
    public class WindowManageService : IWindowManageService
    {
        public Task ShowIndicatorWinAsync(string pageName, PeriodDto period, string indicatorId, IndicatorManagerBtnListDto indicatorBtnList,
            IndicatorManagerFromType fromType, SecurityDto security)
        {
            return IndicatorWindowManager.Instance.ShowIndicatorWinAsync(pageName, period.ToModel(), indicatorId, indicatorBtnList,
                fromType, security?.ToModel());
        }
    }
}
