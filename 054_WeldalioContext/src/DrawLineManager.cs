using Weldalio.Core.StockAlert;
using Weldalio.Core.StockAlert.Database;
using Weldalio.Core.StockAlert.Interface;
using Weldalio.Core.StockAlert.Types;
using Weldalio.Logger;
using System;

namespace Weldalio.Context
{
    /// <summary>
    /// Drawing-line manager; its one member is the all-lines-updated event.
    /// </summary>
    public class DrawLineManager : IDrawLineManager
    {
        /// <summary>
        /// Handlers take no arguments, so they learn only that every drawn line was updated, not
        /// which ones.
        /// </summary>
        public event Action OnAllDrawLineUpdated;
    }
}
