/*
 * Single-method contract for receiving the candle BTS date reply.
 */
using Weldalio.Core;
using Weldalio.Context;
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    public interface ICandleBTSDateReplyed
    {
        void BTSCandleDateReply();
    }
}
