using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.EventAggragetor.Abstraction
{
    /// <summary>
    /// One subscriber of an event: its handler, its filter and the thread it wants to run on.
    /// </summary>
    public class EventSubscription
    {
        private readonly DelegateReference _action;
        private readonly DelegateReference _filter;
        private readonly ThreadOption _threadOption;
        private readonly SynchronizationContext _context;

        public EventSubscription(DelegateReference action, DelegateReference filter, ThreadOption threadOption, SynchronizationContext context)
        {
            _action = action;
            _filter = filter;
            _threadOption = threadOption;
            _context = context;
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public DelegateReference Action => _action;

        /// <summary>
        /// Returns the call that delivers a payload to this subscriber, or null when the
        /// subscriber has been collected and should be dropped.
        /// </summary>
        public virtual Action<object[]> GetExecutionStrategy()
        {
            var action = _action.Target;
            if (action == null)
                return null;
            Delegate filter = null;
            if (_filter != null)
            {
                filter = _filter.Target;
                if (filter == null)
                    return null;
            }
            return arguments =>
            {
                if (filter != null && !(bool)filter.DynamicInvoke(arguments))
                    return;
                Dispatch(() => action.DynamicInvoke(arguments));
            };
        }

        private void Dispatch(Action invoke)
        {
            switch (_threadOption)
            {
                case ThreadOption.UIThread when _context != null && SynchronizationContext.Current != _context:
                    _context.Post(_ => invoke(), null);
                    break;
                case ThreadOption.BackgroundThread:
                    Task.Run(invoke);
                    break;
                default:
                    invoke();
                    break;
            }
        }
    }
}
