/*
 * Contract a securities grid uses to drive its header filters: opening filter popups, adding and
 * removing range conditions and market filters, and getting its security list back filtered.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets.LineUp
{
    public interface IGridHeaderFilterManager
    {
        void CreateFilterWindow(FrameworkElement Obj);
        void AddFilterCondition(Field field, GridRangeDataModel gridFilterData);
        void RemoveFilterCondition(Field field);
        void AddMarketFilter(FilterMarketType marketType, bool isUpdate);
        void RemoveMarketFilter(FilterMarketType marketType);
        void CancelFilter();
        /// <summary>
        /// Returns void, so callers cannot await the query or see its failure.
        /// </summary>
        void FilterRequestAsync();
        MutilConditionFilter GetFilterWndData();
        /// <summary>
        /// Takes the full list and returns the filtered one; GetSourceSecuritys gives back the
        /// stored full list.
        /// </summary>
        List<Security> GetSecuritys(List<Security> securities);
        List<Security> GetSourceSecuritys();
        Dictionary<Field, string> GetCondition();
        Dictionary<FilterMarketType, BarChartBase> GetMarketFilter();
        void ResetFilterWnd();
        bool IsFilterByField(Field field);
        string GetWenCaiStatement(GridRangeDataModel gridFilterDataModel);
        void UpdataMarketSelected(FilterMarketType marketType, bool isChecked);
        void UpdataMarketData(bool isUpdata);
        void ClearAllFilter();
        void UpdateSecurityList();
    }
}
