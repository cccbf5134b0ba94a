using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The US stock page's status board (UsaStockSubPage.MakeStatusBoard), docked above the brief
    /// quote board: the pre-market (left column) and after-hours (right column) price, change and
    /// change percentage of the cast security. The values are asked and pushed through a
    /// SecurityBrief widget, as the brief and bid/ask boards show theirs; it starts and stops its
    /// feed itself when shown, hidden or given a security.
    /// </summary>
    public class UsaBoardWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Read row by row: each pre-market field beside its after-hours one.
        /// </summary>
        static readonly QuoteField[] board_fields =
        {
            QuoteFields.UsaBeforePrice, QuoteFields.UsaAfterPrice,
            QuoteFields.USaBeforeRiseAmount, QuoteFields.UsaAfterRiseAmount,
            QuoteFields.USaBeforeRisePercentage, QuoteFields.UsaAfterRisePercentage,
        };

        /// <summary>
        /// The day-session field whose format and colour each board field takes.
        /// </summary>
        static readonly QuoteField[] day_siblings =
        {
            QuoteFields.latest, QuoteFields.latest,
            QuoteFields.rise_amount, QuoteFields.rise_amount,
            QuoteFields.rise_percentage, QuoteFields.rise_percentage,
        };

        readonly Widget board;

        public UsaBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            board = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            // This widget hands the security on; the inner board takes none from the page's group.
            board.CastGroup = WidgetGroups.NoGroup;
            board.IsChildWidget = true;
            board.Padding = new Thickness(4, 0, 4, 0);
            (board as IFieldLayoutsSettable).fields_and_layouts = MakeLayouts();
            Child = board;
        }

        public Security Security
        {
            get { return (board as ISecuritySettable).Security; }
            set { (board as ISecuritySettable).Security = value; }
        }

        static SecurityFieldAndLayouts MakeLayouts()
        {
            var layouts = new SecurityFieldAndLayouts
            {
                Fields = new List<Field>(board_fields),
                isWhereFrom = BriefBoardType.Normal,
            };
            layouts.LabelLayout.column_count = 2;
            layouts.LabelLayout.row_count = (uint)board_fields.Length / 2;
            foreach (var sibling in day_siblings)
            {
                FieldValueFormat format;
                if (!FieldConvertors.TextMap.TryGetValue(sibling, out format))
                    format = FieldValueFormat.Default;
                FieldValueColor color;
                if (!FieldConvertors.ColorMap.TryGetValue(sibling, out color))
                    color = FieldValueColor.Default;
                layouts.LabelLayout.label_configs.Add(new LabelConfig(double.NaN, double.NaN, true, color, format,
                    HorizontalAlignment.Right, VerticalAlignment.Center, "FontSize.Normal")
                {
                    field_name_color = FieldValueColor.LabelTipColor,
                    margin_th = new Thickness(4, 0, 4, 0)
                });
            }
            return layouts;
        }
    }
}
