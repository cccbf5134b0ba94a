/*
 * Binds the generic DataSession to the V3 request, response and subscription types and the shared
 * DataPushJob.
 */
using Weldalio.Core.Protocols.Base;


namespace Weldalio.Core.Protocols.V3
{
    public sealed class DataSessionV3 : DataSession<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob>
    {
        public DataSessionV3() : base()
        {
        }
    }
}
