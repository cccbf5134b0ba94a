/*
 * Holds an icon's geometry key plus its normal and hover fill resource keys.
 */
namespace Weldalio.UI.Controls
{
    public class WeldalioIconInfo
    {
        public string geometry_key;
        public string fill_resouce_key;
        public string hover_fill_resource_key;
    }
}
