/*
 * Code status subscription payload that holds a list of status entries; the list starts empty
 * rather than null.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    public class CodeStatusSubScribeData : ICodeStatusSubscribeData
    {
        public IList<ICodeStatusInfo> CodeStatusList { get; set; } = new List<ICodeStatusInfo>();
    }
}
