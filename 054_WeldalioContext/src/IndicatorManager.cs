/*
 * Implements IIndicatorManager with an empty body, declaring no members of its own.
 */
using Weldalio.Core.Indicator;

namespace Weldalio.Context
{
    public class IndicatorManager : IIndicatorManager
    {
    }
}
