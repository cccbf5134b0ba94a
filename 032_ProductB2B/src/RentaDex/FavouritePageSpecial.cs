using Product.B2B.RentaDexPersonCenter;
using Weldalio.Core.Chart;
using Weldalio.Core.Protocols;
using Weldalio.Core.TreeModel;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ExpandBusiness.CMS.Collections;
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
