/*
 * Declares a single BlockSelectionChanged event, of delegate type BarEventHandler, for subscribers
 * to hook.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 个股板块自选股板块排行等能自己改变当前选择的板块和证券的接口
    /// </summary>
    public interface IBolockStockChangeable
    {
        event BarEventHandler BlockSelectionChanged;
    }
}
