/*
 * Binds the generic data session to the V3 request, response, subscription and push-job types and
 * adds nothing of its own.
 */
namespace Weldalio.Core.Protocols.V3
{
    using Weldalio.Core.Protocols.Base;
    using Weldalio.Core.Data;

    public sealed class DataSessionV3 : DataSession<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob>
    {
        public DataSessionV3()
        {
        }
    }
}
