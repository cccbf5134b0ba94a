/*
 * Shows one field as a name/value row. The field's display name is docked left in the C2 brush,
 * and a value text docked right reads "--" until SetData supplies text and a brush key. The color
 * and format settings are only stored here.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class FieldItem : UserControl
    {
        public Weldalio.Table.BaseModel.FieldValueFormat ValueFormat;
        public TextBlock NameBlock = new TextBlock();
        private TextBlock DataBlock = new TextBlock() { Text = "--" };
        /// <summary>
        /// With LastChildFill off, the value block stays docked at the right edge and does not
        /// stretch across the free space.
        /// </summary>
        private DockPanel panle = new DockPanel() { LastChildFill = false };
        public FieldValueColor ValueColor = FieldValueColor.None;
        /// <summary>
        /// The constructor always replaces this default with the field it is given.
        /// </summary>
        public Field ValueField = new QuoteField(0, "", FieldDataType.DATATYPE_DOUBLE, TradeClass.EQUITY);
        public FieldItem(Field field, FieldValueColor color, FieldValueFormat format)
        {
            ValueField = field;
            NameBlock.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
            ValueColor = color;
            ValueFormat = format;
            NameBlock.Text = field.GetFieldDisplayName();
            panle.AddChild(NameBlock, Dock.Left);
            panle.AddChild(DataBlock, Dock.Right);
            Content = panle;
        }
        public void SetData(string text, string brushkey)
        {
            DataBlock.Text = text;
            DataBlock.SetForegroundKey(brushkey);
        }
    }
}
