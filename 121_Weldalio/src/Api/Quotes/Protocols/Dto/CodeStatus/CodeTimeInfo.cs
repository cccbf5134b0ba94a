using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;

/// <summary>
/// Each Ranges key maps to a list of begin/end pairs.
/// </summary>
public class CodeTimeInfo: ICodeTimeInfo
{
    public int TimeIndex { get; set; }
    public string TimeZone { get; set; }
    public int TradeDate { get; set; }
    public IDictionary<string, IList<ICodeTimeRange>> Ranges { get; set; }
}
