/*
 * Turns request strings into requests and response packs into responses; callers can also check a
 * string's legality and read its service tag.
 */
using Weldalio.Core.Protocols;

namespace DataProtocolHandlers
{
    internal interface IRequestCodec
    {
        string GetRequestServiceTag(string requestString);

        bool IsLegalRequestString(string requestString);

        DataRequest CreateRequest(string requestString);

        DataResponse CreateResponse(BinaryPack responsePack);
    }
}
