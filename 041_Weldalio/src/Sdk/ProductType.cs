/*
 * Enumerates the product variants; they are unnumbered, so their values are 0, 1 and 2.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public enum ProductType
    {
        Voyager,
        FuturePro,
        B2B_NormeVik
    }
}
