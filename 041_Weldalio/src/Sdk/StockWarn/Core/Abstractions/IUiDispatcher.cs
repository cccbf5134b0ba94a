using System;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>The UI thread, as the warn service sees it.</summary>
    public interface IUiDispatcher
    {
        /// <summary>Queues the action on the UI thread and returns at once.</summary>
        void Post(Action action);

        /// <summary>True when the caller already runs on the UI thread.</summary>
        bool CheckAccess();
    }
}
