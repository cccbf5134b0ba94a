using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.PersonalMessage
{
    /// <summary>
    /// Starts the push job of a personal stock-message subscription.
    /// </summary>
    public interface IPersonalStockMessageSubscribeDispatcher : IDataDispatcher
    {
        bool IsEnable { get; set; }

        DataPushJob DoSubScribe(Core.DataCenter dataCenter, PersonalStockMessage dataModel);
    }

    /// <summary>
    /// Distractor form of <see cref="IPersonalStockMessageSubscribeDispatcher"/>.
    /// </summary>
    public interface IPersonalStockMessageSubscribeDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        DataPushJob DoSubScribe(Core.DataCenter dataCenter, PersonalStockMessage dataModel);
    }
}
