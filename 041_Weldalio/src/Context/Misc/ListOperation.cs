/*
 * Forwards four list operation settings to the SDK's ListOperation config and keeps no state here.
 * Getters return the SDK items, and setters store a new ListOperationItem built from the given
 * item.
 */
using Weldalio.Sdk.Config;
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    internal class ListOperation : Singleton<ListOperation>, IListOperation
    {
        /// <summary>
        /// This is re-read on each access, so every property reaches the ListOperation held by the
        /// SDK's SystemConfig instance at call time.
        /// </summary>
        private Sdk.Config.ListOperation sdkListOperation => Sdk.Config.SystemConfig.Instance.ListOperation;

        public IListOperationItem RiseListOperationItem
        {
            get => sdkListOperation.RiseListOperationItem;
            // The given item itself is not stored; what the new ListOperationItem takes from it is
            // decided by its constructor.
            set => sdkListOperation.RiseListOperationItem = new ListOperationItem(value);
        }
        public IListOperationItem RiseSpeedListOperationItem
        {
            get => sdkListOperation.RiseSpeedListOperationItem;
            set => sdkListOperation.RiseSpeedListOperationItem = new ListOperationItem(value);
        }
        public IListOperationItem VolumeRatioListOperationItem
        {
            get => sdkListOperation.VolumeRatioListOperationItem;
            set => sdkListOperation.VolumeRatioListOperationItem = new ListOperationItem(value);
        }
        public IListOperationItem ChangeHandsListOperationItem
        {
            get => sdkListOperation.ChangeHandsListOperationItem;
            set => sdkListOperation.ChangeHandsListOperationItem = new ListOperationItem(value);
        }
    }
}
