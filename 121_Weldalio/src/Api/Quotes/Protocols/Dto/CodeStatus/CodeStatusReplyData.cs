/*
 * Collects parsed code-status entries and response headers. Both lists are created up front and
 * are get-only, so IsBad is false for every instance.
 */
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;

public class CodeStatusReplyData : ICodeStatusReplyData
{
    public bool IsBad => CodeStatusList == null;
    public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();
    public IList<ICodeStatusInfo> CodeStatusList { get; } = new List<ICodeStatusInfo>();
}
