/*
 * Handles notify events by logging each event's code at info level, ignoring other fields.
 */
namespace Product.B2B
{
    using Weldalio.Core.Interfaces;
    using Weldalio.Core.Protocols;

    internal class ApplicationNotifyAbiliity : INotifyAbility
    {
        public void NotifyEventTriggeredAsync(INotifyEventArgs args)
        {
            Logger.Info($"{args.Code}", true);
        }
    }
}
