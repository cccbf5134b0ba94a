/*
 * Defines the JSON payload for one code-status subscription item (market and code) and the
 * operation the subscription pipeline calls for code-status subscriptions. The operation hands out
 * a CodeStatusSubscribeParametersV4 as its parameter instance and passes the whole server-side
 * change, together with itself, to CodeStatusParseHelper.ChangeSubscribeToServer. Filtering and
 * parsing are pass-throughs.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.CodeStatus
{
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

        public async Task<DataSubscription> ChangeSubscribeToServer(
            IDataSession dataSession, 
            List<DataPushJob> pushJobs, 
            DataSubscription changedSubscription,
            DataSubscription serverSubscribe)
        {
            return await CodeStatusParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        /// <summary>
        /// Returns false for every key, so this operation never filters a push.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            return false;
        }

        /// <summary>
        /// Returns the pre-parsed data unchanged; this operation adds no conversion of its own.
        /// </summary>
        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
