using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// A chart context-menu item, told about the security and period before the menu opens.
    /// </summary>
    public interface IMenuItem
    {
        void OnNotifyContextMenuOpening(Security security, Period period);
    }

    /// <summary>
    /// A security-grid context-menu item, told about the selected securities and the grid's block
    /// before the menu opens.
    /// </summary>
    public interface IPaintGridMenuItem
    {
        void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block);
    }
}
