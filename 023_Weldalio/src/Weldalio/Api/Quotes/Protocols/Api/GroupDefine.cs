/*
 * Holds one group-name string in a static field shared by every user of the class.
 */
using Weldalio.DataModel.Business;
using System;
using TradeProtocol = Weldalio.ProtocolDefines.Quote.TradeProtocol;
using Type = Weldalio.ProtocolDefines.Quote.TypeProtocol;
namespace Weldalio.Api.Quotes.Protocols.Api
{
    static class GroupDefine
    {
        public static string JalsavanPush = "thspush";
    }
}
