/*
 * Defines the V4 code-status subscription. CodeStatusV4Operation creates
 * CodeStatusSubscribeParametersV4 as its parameter object and hands the server-side change to
 * CodeStatusParseHelper, passing itself along with the jobs and both subscriptions.
 * CodeStatusScribeObj carries a market and a code, serialized under the keys "market" and "code".
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.CodeStatus;
[ProtocolJsonGMSSub]
internal class CodeStatusScribeObj : ISerializer
{
    [ProtocolNormalV4("market")]
    public string Market { get; set; }

    [ProtocolNormalV4("code")]
    public string Code { get; set; }
}

internal class CodeStatusV4Operation : ISubscribeOperation
{
    public ISerializer CreateInstance()
    {
        return new CodeStatusSubscribeParametersV4();
    }

    public async Task<DataSubscription?> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription? serverSubscribe)
    {
        return await CodeStatusParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
    }

    /// <summary>
    /// Returns false for every subscription and key, whatever the key holds.
    /// </summary>
    public bool IsFilter(ISubscribe subscribe, DataPushKey key)
    {
        return false;
    }

    /// <summary>
    /// Does no parsing of its own: the pre-parsed data object comes back unchanged.
    /// </summary>
    public ISubscribeDataBase? ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
    {
        return prePaseData;
    }
}
