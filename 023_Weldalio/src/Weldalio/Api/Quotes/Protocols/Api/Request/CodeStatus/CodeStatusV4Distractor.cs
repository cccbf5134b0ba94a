/*
 * Turns one code-status model into a single V4 request. The model is serialised with
 * WeldalioSerialization and passed to the data center's RequestDataV4Async under the HqBase tag
 * with the number 10. The awaited response is returned unchanged. Settable properties carry an
 * enabled flag, a CodeStatusV4ParserOperation parser instance, an owner id and a name, each with a
 * default set at construction.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.CodeStatus
{
    class CodeStatusV4Distractor : ICodeStatusRequestDistractor
    {
        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter,
                 ICodeStatusModel dataModel)
        {
            {
                string serilizeData = WeldalioSerialization.ToSerializer(dataModel);
                return  await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, 10, serilizeData);
            }
        }


        public bool IsEnable { get; set; } = true;
        public ICodeStatusParser ParserOperation { get; set; } = new CodeStatusV4ParserOperation();
        public Guid OwenerUId { get; set; } = ApiUidDefine.CodeStatus;
        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
