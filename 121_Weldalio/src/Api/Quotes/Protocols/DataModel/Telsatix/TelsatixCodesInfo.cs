using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;



/// <summary>
/// 富耀批量查询接口使用市场+代码查询指定代码，市场和代码一一配对
/// </summary>
public class TelsatixCodesInfo
{
    /// <summary>
    /// 市场
    /// </summary>
    [JsonPropertyName("market")]
    public string Market { get; set; }

    /// <summary>
    /// 本市场下的所有代码
    /// </summary>
    [JsonPropertyName("codes")]
    public List<string> Codes { get; set; }

}
