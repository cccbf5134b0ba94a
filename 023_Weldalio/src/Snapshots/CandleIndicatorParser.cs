/*
 * Turns a server reply into indicator plot and description lists. Parse deserializes the JSON body
 * of a binary data pack into the candle indicator DTO tree. On a zero status code it swaps the
 * caller's reply object for a new one that holds both lists as plain objects.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Api.Quotes.Protocols.Dto.Candle;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using System.Text.Json;

namespace Snapshots
{
    internal class CandleIndicatorParser : ICandleIndicatorParser
    {
        public Weldalio.Core.Interfaces.Interface.Reponse.ICandleReplyData CreateReplyData(
            Weldalio.Core.Security security, int interval)
        {
            return new CandleReplyData(security, interval);
        }

        /// <summary>
        /// data is passed by ref, so a successful parse replaces the caller's reference, while any
        /// early exit leaves the caller with the object it passed in.
        /// </summary>
        public void Parse(IResponse response, ref Weldalio.Core.Interfaces.Interface.Reponse.ICandleIndicatorReplyData data)
        {
            if (response.IsBad)
                return;

            if (response is DataResponseSlot dataSlot && dataSlot.Pack is GmsBinaryPack pack)
            {
                var parsedData = JsonSerializer.Deserialize<Weldalio.Api.Quotes.Protocols.Dto.Candle.CandleIndicatorReplyData>
                    (pack.SourcePack.Body);

                // Zero is the success status; any other code, or a body that deserializes to null,
                // leaves data unchanged.
                if(parsedData != null && parsedData.StatusCode == 0)
                {
                    data = new CandleIndicatorData();
                    data.PlotData = GenericConverter<IndicatorPlotData>.ConvertToListOfObjects(parsedData.Data.PlotData);
                    data.Describes = GenericConverter<IndicatorDescribe>.ConvertToListOfObjects(parsedData.Data.Describes);
                }
            }
        }
    }
}
