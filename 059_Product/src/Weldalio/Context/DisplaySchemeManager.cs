/*
 * Gives one shared set of display helpers for text, numbers, color keys and axis scaling. Each
 * helper is created once per manager by its property initializer.
 */
using Weldalio.Context.DisplayScheme;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.Context
{
    public class DisplaySchemeManager : IDisplaySchemeManager
    {
        public IFieldTextConverter FieldTextCoverter { get; } = new FieldTextConverter();

        public INumberConverter NumberConverter { get; } = new NumberConverter();

        public IColorKeyCoverter ColorKeyCoverter { get; } = new ColorConvert();

        public IAxisScaleAdapter AxisScaleAdapter { get; } = new AxisScaleAdapter();
    }
}
