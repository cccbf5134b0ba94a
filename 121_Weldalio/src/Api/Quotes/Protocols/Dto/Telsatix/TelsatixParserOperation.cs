/*
 * Turns a Telsatix HTTP JSON reply into per-security value maps. Parse deserializes the response
 * string into TelsatixResponseData and reports a nonzero status through the HTTP error handler. It
 * then records the total and indexes metadata by DataId. Each code value becomes a Security added
 * to SortedSecurities in reply order. Its values are paired by position with the metadata ids to
 * build that security's map.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix;

public class TelsatixParserOperation : ITelsatixParser
{
    public  ITelsatixReplyData CreateReplyData()
    {
        return  new Realtime.Intraday.TelsatixReplyData();
    }

    /// <summary>
    /// Only HTTP responses are handled. A null deserialization result or a nonzero status leaves
    /// telsatixData untouched.
    /// </summary>
    public void Parse(IResponse response, ITelsatixReplyData telsatixData)
    {
        if (response.IsBad || telsatixData == null || response is not WeldalioHttpResponseMessage http)
            return;
        var resultString = http.ResponseString;
        var result = JsonHelper.NewDeserializeObjectByString<TelsatixResponseData>(resultString);

        if (result == null)
            return;

        if (result.StatusCode != 0)
        {
            // The error is reported against the Telsatix business URL with the status code as
            // text. If the handler is null, nothing is reported.
            HttpClientLogExtension.HttpHandler?.OnRequestError(
                DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Telsatix), result.StatusCode.ToString(), "TelsatixReplyData", result.StatusMsg);
            return;
        }

        // Total comes from the reply and can differ from the number of code values parsed.
        telsatixData.Count = result.Data.Total;
        var metaCount = result.Data.MetaData.Count;
        // A repeated DataId keeps the last metadata entry.
        result.Data.MetaData.ForEach(x => { telsatixData.MetaDataInfos[x.DataId] = x; });
        // Used only as the initial capacity of the list and dictionary below; it does not limit
        // how many entries are added.
        var allCount = result.Data.CodeValues.Count + 2;

        telsatixData.SortedSecurities = new List<Security>(allCount);
        telsatixData.Data =
            new Dictionary<Security, IDictionary<string, object>>(allCount);
        foreach (var codeValue in result.Data.CodeValues)
        {
            var security = new Security(codeValue.Market, codeValue.Code);
            telsatixData.SortedSecurities.Add(security);

            var preData = new Dictionary<string, object>();

            var j = 0;
            foreach (var obj in codeValue.Values)
            {
                // Values beyond the metadata count are skipped. Example: with 3 ids and 4 values,
                // the first 3 are mapped and the 4th is dropped. With fewer values than ids, the
                // remaining keys are absent.
                if (j >= metaCount)
                    continue;

                var key = result.Data.MetaData[j++].DataId;
                if (obj == null)
                {
                    preData[key] = null;
                }
                else
                {
                    // Non-null values come back from object deserialization as JsonElement, and
                    // the GetObject helper turns each into the stored value.
                    var str = ((System.Text.Json.JsonElement)obj).GetObject();

                    preData[key] = str;
                }
            }
            telsatixData.Data[security] = preData;
        }
    }
}
