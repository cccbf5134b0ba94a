using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.OptionBlock
{
    /// <summary>
    /// The option block-trade subscription API (for DataCenterService's dispatcher map and
    /// DataAccessor2.SubscribeOptionBlock, in the form of the trend subscriptions of TrendExtention): the registered dispatchers, and the subscription
    /// that collects a push job from each of them.
    /// </summary>
    internal static class OptionBlockExtention
    {
        private static readonly List<IDataDispatcher> _optionBlockDispatchers = new()
        {
            new OptionBlockSubscribeDispatcher(),
            new global::Dispatching.OptionBlockDispatcher()
        };

        internal static List<IDataDispatcher> OptionBlockDispatcher() => _optionBlockDispatchers;

        internal static IPushWrapper<IOptionPushData> SubscribeOptionBlock(this DataCenter dataCenter, IOptionBlockParameters parameters)
        {
            var jobs = new List<DataPushJob>();
            foreach (var dispatcher in DataCenterService.GetDispatcher<IOptionBlockSubscribeDispatcher>(ApiGuids.SubscribeOptionBlock, true))
            {
                jobs.Add(dispatcher.DoSubScribe(dataCenter, parameters));
            }
            return new global::Snapshots.PushWrapper<IOptionPushData>(jobs);
        }
    }
}
