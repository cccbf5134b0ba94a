using ControlExtentions;
using Weldalio.NanoApps.EquityListingMatrix;
using Weldalio.NanoApps.FavouritesGroup;
using Weldalio.NanoApps.GeneralKLine;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.AppFile;
using Weldalio.Sdk.HPanels;
using Weldalio.Sdk.OpenAPI;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.DormeRen
{
    /// <summary>
    /// Empty subclass so the factory can return a variant-specific favourites page.
    /// </summary>
    class FavouritePageSpecial : FavouritePage
    {
    }
}
