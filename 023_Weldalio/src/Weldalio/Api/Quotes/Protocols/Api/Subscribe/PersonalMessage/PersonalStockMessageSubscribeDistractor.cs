/*
 * Subscription distractor for personal stock messages: it names itself with a fixed owner id and
 * name, is enabled by default, and hands each subscription request straight to
 * DataCenter.SubscribeDataV4Async, returning that push job.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.PersonalMessage
{
    class PersonalStockMessageSubscribeDistractor : IPersonalStockMessageSubscribeDistractor, IDataDistractor
    {
        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribeStockPersonalMessage;

        public string Name { get; set; } = DistractorDefine.PersonalMessage;

        public bool IsEnable { get; set; } = true;


        public DataPushJob DoSubScribe(DataCenter dataCenter, PersonalStockMessage dataModel)
        {
            return dataCenter.SubscribeDataV4Async(dataModel);
        }

    }
}
