/*
 * Implements IStockAlertManager with an empty body, declaring no members of its own.
 */
using Weldalio.Core;
using Weldalio.Core.StockAlert;

namespace Weldalio.Context
{
    public class StockAlertManager : IStockAlertManager
    {
    }
}
