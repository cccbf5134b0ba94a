/*
 * Turns on Hsgt trade-command support by overriding the flag to true.
 */
using Autofac.Features.Variance;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B.TalmeTia
{
    internal class TradeCommandsConfigSpecial : TradeCommandsConfig
    {
        public override bool IsSupportHsgt => true;
    }
}
