using System;

namespace Weldalio.Core.StockAlert
{
    /// <summary>
    /// The user's drawn-line manager (IUserBusiness.LineManager).
    /// </summary>
    public interface IDrawLineManager
    {
        /// <summary>
        /// Raised when every drawn line has been updated.
        /// </summary>
        event Action OnAllDrawLineUpdated;
    }
}
