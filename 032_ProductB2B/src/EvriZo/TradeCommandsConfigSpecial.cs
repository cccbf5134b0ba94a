/*
 * Subclass of TradeCommandsConfig that adds and overrides nothing.
 */
namespace Product.B2B.EvriZo
{
    using Weldalio.Core;

    using Weldalio.Sdk;

    internal class TradeCommandsConfigSpecial : TradeCommandsConfig
    {

    }
}
