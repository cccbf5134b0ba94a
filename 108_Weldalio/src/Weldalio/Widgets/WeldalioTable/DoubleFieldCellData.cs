/*
 * Builds a table cell that shows one field's formatted text and, when the request service links
 * another field to it by primary key, a gray secondary value in parentheses to its right.
 * ResetCellData computes both texts and the color key from the field data. DrawText right-aligns
 * them inside the column, with the bracketed value at the edge and the main text just left of it.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using widgets;
using widgets.view;

namespace Weldalio.Widgets.WeldalioTable
{
    public class DoubleFieldCellData : CellDataBase
    {
        IRequestService _requestService;
        public DoubleFieldCellData(Security security, Field field, Dictionary<Field, Object> fieldsData, IDDtos def,IRequestService requestService)
        {
            // The service is stored before ResetCellData runs because the reset queries it for
            // linked fields. Security is set first too, because both converters read it.
            _requestService = requestService;
            Security = security;
            ResetCellData(field, fieldsData, def);
        }

        /// <summary>
        /// Extra is replaced when the lookup returns a field and cleared when the list is empty, in
        /// which case DrawText draws the main text alone.
        /// </summary>
        public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
        {
            var preText = ShowText;
            var preForegroundKey = ForegroundKey;
            // With no field data the text is blanked while ForegroundKey keeps its previous value,
            // and the linked-field lookup below still runs.
            if (fieldsData != null)
            {
                this.ShowText = FieldTextConverter.Convert(Security, field, fieldsData, def.Format);
                this.ForegroundKey = FieldColorKeyCoverter.Convert(Security, field, fieldsData, def.Color,FieldColorKeyCoverter.ConvertStatus.Text);
            }
            else
            {
                ShowText = "";
            }
            InitFormattedText(preText, preForegroundKey);
            var list = _requestService.FindFieldByPrimaryKey(field);
            if (list.Count > 0)
            {
                var first = list.First();
                // The linked value always uses the Normal format and the Gray9 brush, whatever
                // format and color the column definition sets for the main field.
                Extra = new CellDataBase(FieldTextConverter.Convert(Security, first, fieldsData, FieldValueFormat.Normal), BrushKeys.Gray9);
                Extra.Field = first;
            }
            else
            {
                Extra = null;
            }
            this.Field = field;
        }

        public override void DrawText(DrawingContext dc, IDDtos IDDtos, FormattedText formattedText, double posX, double posY, double textWidth)
        {
            // The formattedText argument is not used: the main text is rebuilt here from ShowText
            // and ForegroundKey, while its placement still relies on the passed textWidth.
            var dxFormattedText = ChartHelpers.GetFormattedText(Theme.Languages.GetCurrentLanguageText(ShowText),
                Theme.Brushes[ForegroundKey],
                Theme.Fonts.Normal);
            if (IsUnderline)
            {
                dxFormattedText = Theme.Fonts.SetTextDecorations(dxFormattedText);
            }
            dxFormattedText.Trimming = TextTrimming.CharacterEllipsis;
            dxFormattedText.MaxTextWidth = Math.Max(0, IDDtos.WeldalioWidth);
            if (Extra == null)
            {
                // Right-aligned with a 9-pixel right margin: for posX 0, WeldalioWidth 100 and
                // textWidth 40 the text starts at x 51.
                dc.DrawText(dxFormattedText,
                        new Point(posX + IDDtos.WeldalioWidth - textWidth - 8 - 1,
                        posY));
                return;
            }

            var tempformattedText = ChartHelpers.GetFormattedText(
                Theme.Languages.GetCurrentLanguageText("(" + Extra.ShowText + ")"),
                Theme.Brushes[Extra.ForegroundKey],
                Theme.Fonts.Normal);
            if (IsUnderline)
            {
                tempformattedText = Theme.Fonts.SetTextDecorations(tempformattedText);
            }
            tempformattedText.Trimming = TextTrimming.CharacterEllipsis;
            tempformattedText.MaxTextWidth = Math.Max(0, IDDtos.WeldalioWidth);
            tempformattedText.MaxTextHeight = tempformattedText.Height;
            // The bracketed value sits 8 pixels from the right edge, and the main text is shifted
            // left by that value's width plus 1. With WeldalioWidth 100, a bracketed width of 30
            // and textWidth 40, they start at x 62 and x 21.
            dc.DrawText(tempformattedText,
                    new Point(posX + IDDtos.WeldalioWidth - tempformattedText.Width - 8,
                        posY));

            dc.DrawText(dxFormattedText,
                        new Point(posX + IDDtos.WeldalioWidth - tempformattedText.Width - textWidth - 8 - 1,
                        posY));
        }
    }
}
