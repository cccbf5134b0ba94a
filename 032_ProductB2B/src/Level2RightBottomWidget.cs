/*
 * Reuses the legacy Level2RightBottomWidget unchanged under the Product.B2B namespace.
 */
namespace Product.B2B
{
    public class Level2RightBottomWidget : Weldalio.NanoApps.LegacyPages.Level2RightBottomWidget
    {
    }
}
