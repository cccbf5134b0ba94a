/*
 * Exposes the SDK's base display settings through IBaseSet, reading and writing straight through
 * to the SDK config with no state of its own. Enum values are converted by cast, and boss key
 * settings are copied into a fresh SDK object on write.
 */
using Weldalio.Sdk.Config;
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    internal class BaseSet : Singleton<BaseSet>, IBaseSet
    {
        /// <summary>
        /// This is evaluated on every access, so reads and writes always reach whichever BaseSet
        /// SystemConfig.Instance holds at that moment.
        /// </summary>
        private Sdk.Config.BaseSet sdkBaseSet => Sdk.Config.SystemConfig.Instance.BaseSet;

        public string RaiseFallMode
        {
            get => sdkBaseSet.RaiseFallMode;
            set => sdkBaseSet.RaiseFallMode = value;
        }

        public ListScrollType ListScrollType
        {
            // Both enum conversions cast by underlying numeric value, so a context member and its
            // SDK counterpart must share the same number.
            get => (ListScrollType)sdkBaseSet.ListScrollType;
            set => sdkBaseSet.ListScrollType = (Sdk.ListScrollType)value;
        }

        public AddStockDirectionType AddStockDirectionType
        {
            get => (AddStockDirectionType)sdkBaseSet.AddStockDirectionType;
            set => sdkBaseSet.AddStockDirectionType = (Sdk.AddStockDirectionType)value;
        }

        public bool LoopPage
        {
            get => sdkBaseSet.LoopPage;
            set => sdkBaseSet.LoopPage = value;
        }

        public bool IsShowTrendWindow
        {
            get => sdkBaseSet.IsShowTrendWindow;
            set => sdkBaseSet.IsShowTrendWindow = value;
        }

        public IBossKeyConfig BossKeyConfig
        {
            get => sdkBaseSet.BossKeyConfig;
            // The getter returns the SDK object itself. The setter instead stores a new SDK
            // BossKeyConfig holding the three copied fields, and a null value throws a
            // NullReferenceException.
            set => sdkBaseSet.BossKeyConfig = new Sdk.Config.BossKeyConfig
            {
                BossKeyEnable = value.BossKeyEnable,
                BossKeyHideDialog = value.BossKeyHideDialog,
                BossKeyValue = value.BossKeyValue,
            };
        }
    }
}
