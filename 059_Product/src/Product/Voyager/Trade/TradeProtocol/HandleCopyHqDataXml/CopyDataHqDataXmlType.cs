/*
 * Names three kinds of HQ data XML request, with values 0, 1 and 2 in declaration order.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
namespace Product.Voyager.Trade.TradeProtocol.HandleCopyHqDataXml
{
    internal enum CopyDataHqDataXmlType
    {
        RequestHq,
        registor_codes,
        unregistor_codes,
    }
}
