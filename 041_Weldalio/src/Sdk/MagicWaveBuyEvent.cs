/*
 * Event carrying a single IsOpen flag for subscribers.
 */
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.Sdk
{
    public class MagicWaveBuyEvent : PubSubEvent
    {
        /// <summary>
        /// 是否开通购买
        /// </summary>
        public bool IsOpen { get; set; }
    }
}
