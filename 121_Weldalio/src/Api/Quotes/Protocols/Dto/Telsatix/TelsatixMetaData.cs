/*
 * JSON description of one data column. Its DataId keys that column's values and its MetaDataInfos
 * entry in the parsed reply.
 */
using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
public class TelsatixMetaData: ITelsatixMetaData
{
    [JsonPropertyName("data_id")]
    public string DataId { get; set; }
    [JsonPropertyName("status")]
    public string Status { get; set; }
    [JsonPropertyName("markets")]
    public List<TelsatixMarketMetaDataInfo> Markets { get; set; }
}
