/*
 * Collects code status entries from a push; the list starts empty, not null.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

public class CodeStatusSubScribeData : ICodeStatusSubscribeData
{
    public IList<ICodeStatusInfo> CodeStatusList { get; set; } = new List<ICodeStatusInfo>();
}
