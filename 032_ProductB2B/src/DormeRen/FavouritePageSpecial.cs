/*
 * An empty FavouritePage subclass that the factory returns; all behaviour is inherited.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.DormeRen
{
    class FavouritePageSpecial : FavouritePage
    {
    }
}
