/*
 * Turns a data-slot response carrying a GMS binary pack into indicator reply data by deserializing
 * the pack body as JSON. CreateReplyInstance supplies an empty candle market reply container sized
 * for the expected count. Parse fills the caller's reference only when deserialization yields an
 * object with a zero status code; otherwise the reference keeps what the caller passed.
 */
using Weldalio.Core;
using System.Text.Json;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Core.Protocols.Slot;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle
{
    using Weldalio.Api.Quotes.Protocols.Api.Define;

    class CandleIndicatorParserOperation : ICandleIndicatorParser
    {
        public ICandleReplyData CreateReplyInstance(Security security, int count)
        {
            return new CandleMarketReplyData(security, count);
        }

        public void Parse(IResponse response, ref ICandleIndicatorReplyData data)
        {
            if (response.IsBad)
            {
                return;
            }
            // Any other response or pack type is ignored, leaving data untouched.
            if (response is DataResponseSlot dataResponse && dataResponse.Pack is GmsBinaryPack gmsBinaryPack)
            {
                var data1 = JsonSerializer.Deserialize<CandleIndicatorReplyData>(gmsBinaryPack.SourcePack.Body);
                if (data1 !=null && data1.StatusCode == 0)
                {
                    // A fresh object replaces whatever the caller passed in, so earlier content in
                    // data is discarded.
                    data = new CandleIndicatorData();

                    data.PlotData = GenericConverter<IndicatorPlotData>.ConvertToListOfObjects(data1.Data.PlotData);
                    data.Describes = GenericConverter<IndicatorDescribe>.ConvertToListOfObjects(data1.Data.Describes);
                }
            }
        }
    }
}
