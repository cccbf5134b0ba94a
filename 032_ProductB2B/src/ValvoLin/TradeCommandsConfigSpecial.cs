/*
 * Trade command configuration that inherits everything from TradeCommandsConfig.
 */
using Weldalio.Sdk;

namespace Product.B2B.ValvoLin
{
    class TradeCommandsConfigSpecial : TradeCommandsConfig
    {

    }
}
