using Weldalio.UI.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 支持查关联定位
    /// </summary>
    public interface IBelongsLocation
    {
        /// <summary>
        /// Moves the view to the security chosen in the keyboard assistant.
        /// </summary>
        void DealLocation(KeyboardElfResultCastArgs args);
    }
}
