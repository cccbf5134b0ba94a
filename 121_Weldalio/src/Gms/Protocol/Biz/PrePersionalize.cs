/*
 * When the Personalize tag is preprocessed on a GMS binary pack client, registers the UDNS push
 * handler for server types 0 and 1000. Any other tag or client type does nothing.
 */
using Weldalio.Api.Quotes.Protocols.Base;
using Weldalio.Core;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Gms.Protocol.Biz;

class PrePersionalize : IPreprocessingOperation
{
    const int _pushServerType = 1000;

    public void HandlePreprocessing(string Tag, IBinaryPackClient client)
    {
        if (Tag == ProtocolV4TagsDefines.Personalize)
            if (client is GmsBinaryPackClient GMS)
            {
                GMS.RegisterPushHandler(0, BusinessDefine.UDNS);
                GMS.RegisterPushHandler(_pushServerType, BusinessDefine.UDNS);// for push
            }
    }
}
