/*
 * Event carrying a list of strings, DownMarketList, that starts empty.
 */
using Weldalio.EventAggragetor.Abstraction;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class DownShiftEvent : PubSubEvent
    {
        public List<string> DownMarketList = new List<string>();
    }
}
