/*
 * Method values for subscribe items: Add subscribes a security and Cancel unsubscribes it.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    internal static class SuscribeMethodDefinition
    {
        internal static readonly string Add = "add";

        internal static readonly string Cancel = "cancel";
    }
}
