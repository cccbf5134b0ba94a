using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;

/// <summary>
/// Begin and end are stored as raw long values with no conversion here.
/// </summary>
class CodeTimeRange : ICodeTimeRange
{
    public long BeginTime { get; set; }
    public long EndTime { get; set; }
}
