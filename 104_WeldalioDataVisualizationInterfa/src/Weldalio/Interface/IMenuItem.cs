using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio
{
    /// <summary>
    /// A chart context-menu item, told about the security and period before the menu opens. It
    /// stands in the root namespace: its implementers in the chart, grid and page namespaces all
    /// name it without a using of their own.
    /// </summary>
    public interface IMenuItem
    {
        void OnNotifyContextMenuOpening(Security security, Period period);
    }
}

namespace Weldalio.Interface
{
    /// <summary>
    /// A security-grid context-menu item, told about the selected securities, the grid's block and
    /// whether the menu opened over the header before the menu shows.
    /// </summary>
    public interface IPaintGridMenuItem
    {
        void OnSecurityGridMenuOpening(List<Security> selectedSecurities, Block block, bool isInHeaderArea);
    }
}
