/*
 * Carries the display settings for one field label: width and height, text alignment and trimming,
 * value and name colours, format, margins, paddings, tool-tip flags, font key and size, and an
 * optional custom panel. Both constructors run the first one's body, which sets the width, left
 * text alignment, the normal font key with its size read from the theme, and the colour, format
 * and forced-width choices. The second then adds a height and cell alignments, derives the text
 * alignment from the horizontal one and, for a non-empty key, swaps in another font. Weak events
 * it receives are reported as handled.
 */
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    public class LabelConfig : IWeakEventListener
    {
        /// <summary>
        /// The key and fontsize are separate values: setting the key later does not refresh
        /// fontsize, which is looked up from the theme only during construction.
        /// </summary>
        public string FontSizeKey
        {
            get;
            set;
        }

        /// <summary>
        /// The 12.0 initializer runs before any constructor body, and both constructors assign
        /// fontsize from Theme.Fonts, so the 12.0 is always replaced during construction.
        /// </summary>
        public double fontsize
        {
            get;
            set;
        } = 12.0;

        /// <summary>
        /// NaN unless a width is passed; dx reads and writes this same value.
        /// </summary>
        public double Width
        {
            get;
            set;
        }

        public TextAlignment TextAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as WordEllipsis; neither constructor changes it.
        /// </summary>
        public TextTrimming TextTrimming
        {
            get;
            set;
        } = TextTrimming.WordEllipsis;


        public FieldValueColor ValueColor
        {
            get;
            set;
        }

        public FieldValueFormat ValueFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as ThickNessHelper.zero; neither constructor changes it.
        /// </summary>
        public Thickness margin_th
        {
            get;
            set;
        } = ThickNessHelper.zero;

        public bool is_show_tip
        {
            get;
            set;
        }

        /// <summary>The label shows no tip (089's new bid/ask board's name): the reverse of <see cref="is_show_tip"/>.</summary>
        public bool IgnoreToolTip
        {
            // No storage of its own: both accessors go through is_show_tip, so the two flags can
            // never disagree.
            get => !is_show_tip;
            set => is_show_tip = !value;
        }

        public bool is_tip_fixed
        {
            get;
            set;
        }

        public bool bold_font
        {
            get;
            set;
        }

        public object tooltip
        {
            get;
            set;
        }

        public bool IsSpan2Columns
        {
            get;
            set;
        }

        public FieldValueColor field_name_color
        {
            get;
            set;
        }

        public bool is_custom
        {
            get;
            set;
        }

        public DockPanel customPanel
        {
            get;
            set;
        }

        public Thickness field_left_padding
        {
            get;
            set;
        }

        public Thickness fieldvalue_right_padding
        {
            get;
            set;
        }

        /// <summary>
        /// 是否显示字段名称
        /// </summary>
        public bool IsShowFieldName
        {
            get;
            set;
        }
        
        public bool ForceSetWidth
        {
            get;
            set;
        }
        /// <summary>
        /// With every argument omitted this gives a NaN width, no field name, Normal colour and
        /// format, Header as the field-name colour and no forced width.
        /// </summary>
        public LabelConfig(double dx = double.NaN, bool show_field_name = false, FieldValueColor color = FieldValueColor.Normal, FieldValueFormat format = FieldValueFormat.Normal, FieldValueColor field_name_color = FieldValueColor.Header, bool forceSetWidth = false)
        {
            Width = dx;
            TextAlignment = TextAlignment.Left;
            IsShowFieldName = show_field_name;
            FontSizeKey = FontKeys.Normal;
            // Must follow the key assignment, because it reads FontSizeKey to find the size.
            fontsize = Theme.Fonts[FontSizeKey];

            ValueColor = color;
            ValueFormat = format;
            is_show_tip = is_show_tip;
            bold_font = bold_font;
            this.field_name_color = field_name_color;
            ForceSetWidth = forceSetWidth;
        }
        /// <summary>
        /// The older form that the chart pages and the boards name: dx wide and dy high, shown with the field's
        /// name or not, aligned in its cell (the text follows the horizontal alignment), its font size by key
        /// (the normal size for an empty key).
        /// </summary>
        public LabelConfig(double dx, double dy, bool show_field_name, FieldValueColor color, FieldValueFormat format, HorizontalAlignment h_align, VerticalAlignment v_align, string font_size_key)
            : this(dx, show_field_name, color, format)
        {
            // The height overrides its NaN default; h_align and v_align are only stored, and the
            // text alignment is derived from h_align below.
            this.dy = dy;
            this.h_align = h_align;
            this.v_align = v_align;
            // Right maps to Right and Center to Center; any other value, such as Left or Stretch,
            // maps to Left. For example, h_align Stretch gives left-aligned text.
            TextAlignment = h_align == HorizontalAlignment.Right ? TextAlignment.Right : h_align == HorizontalAlignment.Center ? TextAlignment.Center : TextAlignment.Left;
            // A null or empty key keeps the Normal key and size the chained constructor already
            // set.
            if (!string.IsNullOrEmpty(font_size_key))
            {
                FontSizeKey = font_size_key;
                fontsize = Theme.Fonts[FontSizeKey];
            }
        }

        /// <summary>
        /// The older form's names: the width, the height (NaN: the label sizes itself), the alignments.
        /// </summary>
        public double dx
        {
            // Both accessors use Width itself, so setting dx to 80 makes Width 80.
            get => Width;
            set => Width = value;
        }

        /// <summary>
        /// NaN until the second constructor or a caller sets it.
        /// </summary>
        public double dy { get; set; } = double.NaN;

        /// <summary>
        /// Left, the enum's zero value, unless the second constructor sets it.
        /// </summary>
        public HorizontalAlignment h_align { get; set; }

        /// <summary>
        /// Top, the enum's zero value, unless the second constructor sets it.
        /// </summary>
        public VerticalAlignment v_align { get; set; }

        /// <summary>
        /// Returns true for every manager type, sender and argument and does nothing else, so each
        /// weak event delivered here counts as handled with no effect.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }
    }
}
