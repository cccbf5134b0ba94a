/*
 * Holds how one field's value is drawn as a tag label in stock warnings: the Field itself, its
 * value colour and format, which default to C8 and Value when not passed, and a settable margin
 * that starts at ThickNessHelper.zero.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Indicator;
using Weldalio.Table.BaseModel;
using System.Windows;
using Weldalio.UI.Controls;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Sdk.StockWarn {
    public class StockWarnTagLabelConfig {

        public StockWarnTagLabelConfig(Field field, FieldValueColor color = FieldValueColor.C8, FieldValueFormat format = FieldValueFormat.Value) {
            this.ValueColor = color;
            this.ValueFormat = format;
            this.Field = field;
        }

        public FieldValueColor ValueColor { get; set; }

        public FieldValueFormat ValueFormat { get; set; }

        public Field Field { get; set; }

        public Thickness Margin { get; set; } = ThickNessHelper.zero;
    }
}
