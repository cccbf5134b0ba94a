using System.Collections.Generic;
using System.Windows;
using Weldalio.Interface;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The option boards' kind-and-month linkage (108 OptionDataBoardWidget registers for it and notifies it): a board's
    /// new choice goes to the other visible boards of its group, or to the boards of its own container (the
    /// group rule of this linkage: the flexible group follows every group; otherwise the same non-empty group on the same
    /// page, the container's window).
    /// </summary>
    public partial class ChartLinkageManager
    {
        private readonly List<IOptionKindMonthLinkage> OptionLinkWidgetList = new List<IOptionKindMonthLinkage>();

        public void AddOptionMonthLinkWidget(IOptionKindMonthLinkage widget)
        {
            if (!OptionLinkWidgetList.Contains(widget))
            {
                OptionLinkWidgetList.Add(widget);
            }
        }

        public void RemoveOptionMonthLinkWidget(IOptionKindMonthLinkage widget)
        {
            OptionLinkWidgetList.Remove(widget);
        }

        /// <summary>A board that already shows the same security and month text is not set again.</summary>
        public void NotifyOptionMonthLinkage(OptionKindMonthLinkageParam param)
        {
            foreach (var widget in OptionLinkWidgetList.ToArray())
            {
                var target = widget.OptionLinkageParam;
                if (target == param || !((widget as UIElement)?.IsVisible == true || param.DiyContainerHashCode == target.DiyContainerHashCode))
                {
                    continue;
                }
                if (IsAllowOptionMonthLink(param, target) && (!param.SelectedSecurity.Equals(target.SelectedSecurity) || param.DisplayText != target.DisplayText))
                {
                    _ = widget.SetOptionKindMonth(param.MarketName, param.OptionKindName, param.DisplayText, param.ExtraText, param.SelectedSecurity);
                }
            }
        }

        private static bool IsAllowOptionMonthLink(OptionKindMonthLinkageParam source, OptionKindMonthLinkageParam target)
        {
            if (DiyGroup.IsFlexibleGroup(target.DiyGroupName) || source.DiyContainerHashCode == target.DiyContainerHashCode)
            {
                return true;
            }
            return !DiyGroup.IsEmptyGroup(source.DiyGroupName) && source.DiyPageHashCode == target.DiyPageHashCode && source.DiyGroupName == target.DiyGroupName;
        }
    }
}
