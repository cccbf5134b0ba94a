/*
 * Favourites page with no changes to the base page. InstanceFactory creates it for this product.
 */
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Product.B2B.RentaDex
{
    class FavouritePageSpecial : FavouritePage
    {
    }
}
