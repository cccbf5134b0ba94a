/*
 * Data dispatcher that subscribes one personal stock message within a data center and returns its
 * push job; an enabled switch is read and set through a separate pair of methods.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Protocols;

namespace Snapshots
{
    internal interface IPersonalStockDispatcher : IDataDispatcher
    {
        bool GetEnabled();

        void SetEnabled(bool enabled);

        DataPushJob SubscribeStock(DataCenter dataCenter, PersonalStockMessage message);
    }
}
