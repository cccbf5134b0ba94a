/*
 * Extension method that gives a watch-list type's display text: in the Future product the Custom
 * type gets a fixed label, and every other case gets its enum description.
 */
using Flight.API;
using Weldalio.Util;
using Weldalio.Interface;
using Weldalio.Sdk.FuturePro;

namespace Weldalio.Widgets
{
    internal static class WatchListDisplayService
    {
        internal static string GetDynamicDescription(this WatchListType type)
        {
            return ApiController.Instance.ProductType == ProductType.Future && type == WatchListType.Custom
                    ? "自选"
                    : EnumExtension.GetDescription(type);
        }
    }
}
