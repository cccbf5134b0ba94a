/*
 * Forwards the sort type, sort check and query for the self-selected stock list to the SDK
 * manager, which is fetched through get_instance on every call.
 */
using Weldalio.Core;
using Weldalio.Util;
using System.Collections.Generic;
using SdkSelfStockManager = Weldalio.Sdk.SelfStockManager;

namespace Weldalio.Context.Misc
{
    internal class SelfStockManager : Singleton<SelfStockManager>, ISelfStockManager
    {
        public SelfStockSortType SortType
        {
            get
            {
                // The context and SDK SelfStockSortType enums are converted by numeric cast in
                // both directions, so their members must share underlying values.
                return (SelfStockSortType)SdkSelfStockManager.get_instance().sort_type;
            }
            set
            {
                SdkSelfStockManager.get_instance().sort_type = (Weldalio.Sdk.SelfStockSortType)value;
            }
        }

        public List<Security> CheckSort(List<Security> list)
        {
            return SdkSelfStockManager.get_instance().CheckSort(list);
        }

        public List<Security> Query()
        {
            return SdkSelfStockManager.get_instance().Query();
        }
    }
}
