/*
 * Exposes a single static read-only string, UDNS, to the assembly.
 */
namespace Weldalio.Api.Quotes.Protocols.Base;

internal class BusinessDefine
{
    public static readonly string UDNS = "udns";
}
