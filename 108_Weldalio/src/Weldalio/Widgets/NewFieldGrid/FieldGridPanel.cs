/*
 * Shows one field as a row, with its name docked on the left and its current value docked on the
 * right. Setting field fills in and styles the name label. UpDateValue then writes the value text
 * and its brush key.
 */
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Windows.Controls;
namespace Weldalio.Widgets.NewFieldGrid
{
    public class FieldGridPanel : DockPanel, IFieldSettable
    {
        TextBlock field_name_label = new TextBlock() { TextAlignment = System.Windows.TextAlignment.Left };
        TextBlock tb_value = new TextBlock() { HorizontalAlignment = System.Windows.HorizontalAlignment.Right, TextAlignment = System.Windows.TextAlignment.Right };

        public FieldGridPanel()
        {
            // With fill off, the right-docked value stays at the right edge at its own width and
            // is not stretched across the rest of the row.
            LastChildFill = false;
            this.AddChild(field_name_label, Dock.Left);
            this.AddChild(tb_value, Dock.Right);
        }

        /// <summary>
        /// The backing field starts as QuoteFields.zero, so the getter and UpDateValue have a field
        /// to use before anything is assigned.
        /// </summary>
        Field _field = QuoteFields.zero;
        public Field field
        {
            get { return this._field; }
            set
            {
                // This compares references, so assigning the same Field instance again skips the
                // relabel and restyle.
                if ((object)this._field != (object)value)
                {
                    this._field = value;
                    var filed_display_text = this._field.GetFieldDisplayName();
                    field_name_label.Text = Languages.GetCurrentLanguageText(filed_display_text, false); 
                    field_name_label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    field_name_label.Padding = new System.Windows.Thickness(4, 0, 2, 0);
                    field_name_label.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
                    tb_value.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    tb_value.Padding = new System.Windows.Thickness(2, 0, 4, 0);
                }
            }
        }

        /// <summary>
        /// Children[0] and Children[1] are the name and value blocks because of the order the
        /// constructor added them. The name text is replaced here by the converter's output, not by
        /// the translated name.
        /// </summary>
        public void UpDateValue(string value, string brush)
        {
            var filed_display_text = this.field.GetFieldDisplayName();
            (this.Children[0] as TextBlock).Text = FieldTextConverter.Convert(Weldalio.Core.FieldDataType.Text, filed_display_text, field);
            (this.Children[1] as TextBlock).Text = value; 

            // A null or empty brush falls back to the same C2 key the label uses.
            if (string.IsNullOrEmpty(brush)) brush = Weldalio.UI.BrushKeys.C2;
            (this.Children[1] as TextBlock).SetForegroundKey(brush);
        }
    }
}
