/*
 * An empty EnableTabConfig subclass; this product keeps all inherited tab settings.
 */
using Weldalio.Sdk;
using System.Windows;

namespace Product.B2B.GaldaTia
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
