using System;
using System.Collections.Concurrent;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// The orders that payment pages report (SetOrderId) until their window closes; then
    /// OpenPaidResult hands that order, once, to whoever shows its result (PaidResultOpening).
    /// Without a reported order nothing is handed on.
    /// </summary>
    public class WebCallBackBusinessManager
    {
        public static WebCallBackBusinessManager Instance { get; } = new WebCallBackBusinessManager();

        private readonly ConcurrentDictionary<WebCallBackBusinessKey, string> _orderIds = new ConcurrentDictionary<WebCallBackBusinessKey, string>();

        public event Action<WebCallBackBusinessKey, string> PaidResultOpening;

        public void SetOrderId(string orderId, WebCallBackBusinessKey key)
        {
            _orderIds[key] = orderId;
        }

        public void OpenPaidResult(WebCallBackBusinessKey key)
        {
            if (_orderIds.TryRemove(key, out var orderId))
            {
                PaidResultOpening?.Invoke(key, orderId);
            }
        }
    }
}
