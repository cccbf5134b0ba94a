/*
 * Protocol event delegates: a client's disconnect, a received pack, a V3 response, and a data
 * response with or without its session.
 */
using Weldalio.Core.Protocols.Base;

namespace Weldalio.Core.Protocols
{
    public delegate void DisconnectedEventHandler(IBinaryPackClient pack);

    public delegate void PackReceivedEventHandler(PackReceivedEventArgs e);

    public delegate void RespondedEventHandler(DataResponseV3 e);

    public delegate void ResponsedEventHandler(DataResponse data_response);

    public delegate void ResponsedWithSessionEventHandler(IDataSession session, DataResponse data_response);
}
