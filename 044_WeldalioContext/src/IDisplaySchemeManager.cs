/*
 * Gives access to the converters for colors, field text and numbers, and to the axis scale
 * adapter.
 */
using Weldalio.Context.DisplayScheme;

namespace Weldalio.Context
{
    public interface IDisplaySchemeManager : IWeldalioInterface
    {
        IColorKeyConverter ColorKeyConverter { get; }
        IFieldTextConverter FieldTextConverter { get; }
        INumberConverter NumberConverter { get; }

        IAxisScaleAdapter AxisScaleAdapter { get; }
    }
}
