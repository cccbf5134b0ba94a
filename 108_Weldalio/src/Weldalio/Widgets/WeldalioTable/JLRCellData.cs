/*
 * Builds a cell from converter text of the form "value|index". The numeric value is shortened to a
 * compact string, and the index selects an icon drawn at the cell's right edge. When both parts
 * are present, a SourceInfo with a source URL is attached. DrawText fills in its hover rectangle,
 * and HitTest uses that rectangle to show or hide a shared source popup. The order is reset, draw,
 * then hit test, because DrawRect is only set while drawing.
 */
using WebViewer;
using widgets;
using widgets.view;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using DataModel = Weldalio.Core.DataModel;
using Weldalio.Sdk.Controls;

namespace Weldalio.Widgets.WeldalioTable
{
    public class JLRCellData : CellDataBase
    {
        public SourceInfo SourceInfo { get; set; }
        public JLRCellData(Security security, Field field, Dictionary<Field, Object> fieldsData, IDDtos def)
        {
            Security = security;
            ResetCellData(field, fieldsData, def);
        }

        public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
        {
            var preText = ShowText;
            var preForegroundKey = ForegroundKey;
            var text = FieldTextConverter.Convert(Security, field, fieldsData, def.Format);
            var b = FieldColorKeyCoverter.Convert(Security, field, fieldsData, def.Color, FieldColorKeyCoverter.ConvertStatus.Text);
            ForegroundKey = b;
            ImageKey.Clear();
            // Only text with exactly one '|' is treated as a value plus an icon index. Anything
            // else, including the "--" placeholder, is shown as it stands with no icon and no
            // source link.
            string[] temps = text.Split('|');
            if (temps.Length == 2)
            {
                double valueInt = Convert.ToDouble(temps[0]);
                // Outside the zh_cn and zh_tw languages the value goes through GetQFWNumber
                // instead of the unit branches below.
                if (Theme.Languages.CurrentLanguageID != "zh_cn" &&
                    Theme.Languages.CurrentLanguageID != "zh_tw")
                {
                    ShowText = FieldTextConverter.GetQFWNumber(valueInt);
                }
                else
                {
                    // Magnitudes above 100,000,000 use two decimals with the GetYi unit, e.g.
                    // 250,000,000 becomes "2.50" plus that unit. Exactly 100,000,000 falls through
                    // and becomes "10000" plus the GetWan unit.
                    double absValue = Math.Abs(valueInt / 100000000);
                    string sign = valueInt >= 0 ? string.Empty : "-";
                    if (absValue > 1)
                    {
                        ShowText = sign + absValue.ToString("F2") + FieldTextConverter.GetYi();
                    }
                    else
                    {
                        // Above 10,000 the value is rounded to whole GetWan units, e.g. -123,456
                        // becomes "-12" plus that unit. Otherwise the plain magnitude is printed
                        // with its sign, e.g. 8,500 stays "8500".
                        absValue = Math.Abs(valueInt / 10000);
                        string res = absValue > 1 ? sign + absValue.ToString("F0") + FieldTextConverter.GetWan() : sign + Math.Abs(valueInt).ToString();
                        ShowText = res;
                    }
                }
                string key;
                // An index outside "1" to "6" leaves ImageKey empty, so no icon is drawn.
                if (_dictionaryJRLImgIndexToKey.TryGetValue(temps[1], out key))
                {
                    // ImageKey is cleared at the start of each reset, so it holds at most this
                    // key; only the first key is drawn.
                    ImageKey.Add(key);
                }
                // DrawRect is left at its default until DrawText sets it.
                this.SourceInfo = new SourceInfo() { security = this.Security, Url = GetSourceUrl(this.Security) };
            }
            else if (text.Equals("--"))
            {
                this.ShowText = "--";
                this.SourceInfo = null;
            }
            else
            {
                this.ShowText = text;
                this.SourceInfo = null;
            }
            InitFormattedText(preText, preForegroundKey);
        }
        public override void DrawText(DrawingContext dc, IDDtos IDDtos, FormattedText formattedText, double posX, double posY, double textWidth)
        {
            // 8 pixels of padding are reserved on each side, and an icon, when present, takes 20
            // more.
            double width = IDDtos.WeldalioWidth - 8 - 8; // 减去左右间距
            if (ImageKey.Count > 0)
            {
                DrawingImage di = Theme.Drawings[ImageKey[0]];
                // The 15 by 15 icon is right-aligned 8 pixels from the edge, with its left edge
                // clamped to 0.
                Rect ImageRect = new Rect(Math.Max(0, posX + IDDtos.WeldalioWidth - 15 - 8), posY + 2, 15, 15);
                dc.DrawImage(di, ImageRect);
                if (this.SourceInfo != null)
                {
                    this.SourceInfo.DrawRect = ImageRect;
                }
                width -= 20; // 减去绘制图的宽度
            }
            if (width > 0)
            {
                // Text is right-aligned within the remaining width but never starts left of posX.
                // With WeldalioWidth 120, an icon and textWidth 50, width is 84 and the text
                // starts at posX + 42.
                dc.DrawText(formattedText, new Point(
                    Math.Max(posX, posX + 8 /* 左间距 */ + (width - textWidth)),
                    posY));
                if (this.SourceInfo != null)
                {
                    // When text is drawn, this rectangle replaces the icon-only one and covers 15
                    // pixels plus the text width, measured back from the right padding. If width
                    // is 0 or less, the icon rectangle is kept.
                    this.SourceInfo.DrawRect = new Rect(Math.Max(0, posX + IDDtos.WeldalioWidth - 15 - textWidth - 8), posY + 2, 15 + textWidth, 15);
                }
            }
        }
        public bool HitTest(Point mousePoint)
        {
            // Leaving the hover rectangle, or having no source link, hides the popup and reports
            // no hit.
            if (this.SourceInfo == null || !this.SourceInfo.DrawRect.Contains(mousePoint))
            {
                this.HideSourceTip();
                return false;
            }
            if (DepencyObject == null)
            {
                return false;
            }
            this.ShowSourceTip();
            return true;
        }

        private void ShowSourceTip()
        {
            // A popup that is already visible is left as it is, so moving inside the rectangle
            // does not show it again.
            if(Weldalio.Sdk.Controls.SourcePopupHelper.PopupIsVisible())
            {
                return;
            }
            if (this.SourceInfo != null)
            {
                // Only the listed A-share, US and Hong Kong markets get a source popup; for any
                // other market the tip is hidden.
                if (!this.SourceInfo.security.Market.IsOneOf(
                    Markets.ShanghaiStockA,
                    Markets.ShenzhenStockA,
                    Markets.ShanghaiRisk,
                    Markets.UsaNyse,
                    Markets.UsaAmes,
                    Markets.UsaNasdaqQ,
                    Markets.UsaNasdaqS,
                    Markets.HongkongStock,
                    Markets.HongkongStockG))
                {
                    TipService.HideTip(DepencyObject, true);
                    return;
                }
                Weldalio.Sdk.Controls.SourcePopupHelper.hover_field = "净利润";
                // The shared popup control gets a minimal 5 by 5 size if it has no width yet.
                if (Weldalio.Sdk.Controls.SourcePopupHelper.PopCrowserControl.Width <= 0)
                {
                    Weldalio.Sdk.Controls.SourcePopupHelper.PopCrowserControl.Width = 5;
                    Weldalio.Sdk.Controls.SourcePopupHelper.PopCrowserControl.Height = 5;
                }
                var temp = this.SourceInfo.Url;
                // The shared helper's Url is written only when it changes.
                if (Weldalio.Sdk.Controls.SourcePopupHelper.Url != temp)
                {
                    Weldalio.Sdk.Controls.SourcePopupHelper.Url = temp;
                }
                Weldalio.Sdk.Controls.SourcePopupHelper.security = this.SourceInfo.security;
                Weldalio.Sdk.Controls.SourcePopupHelper.IsCustomOffset = true; //表示是通过自定义坐标显示的提示容器
                var SourcePosition = this.SourceInfo.DrawRect;
                // The popup is anchored at the right edge of the hover rectangle, 3 pixels above
                // its vertical centre.
                TipService.ShowTip(DepencyObject, Weldalio.Sdk.Controls.SourcePopupHelper.PopCrowserControl, SourcePosition.X + SourcePosition.Width, SourcePosition.Y + SourcePosition.Height / 2 - 3, true);
            }
            else if (Weldalio.Sdk.Controls.SourcePopupHelper.PopupIsVisible())
            {
                TipService.HideTip(DepencyObject, true);
            }
        }

        private void HideSourceTip()
        {
            if (Weldalio.Sdk.Controls.SourcePopupHelper.PopupIsVisible())
            {
                TipService.HideTip(DepencyObject, true);
            }
        }

        private string GetSourceUrl(Security security)
        {
            // The URL embeds the security code, a market id and the current web theme name. Hong
            // Kong markets use a different index path and a fixed market value instead of
            // ParentOldId.
            string skin = ThemeHelpers.GetWebTheme();
            var oldid = security.Market.ParentOldId.ToString();
            if (security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG))
            {
                oldid = "176";
                return string.Format("http://ai.source.example/trace/stock/index/indexid/625490/code/{0}/market/{1}/skinname/{2}/",
                    (security.Code).ToString(), oldid, skin);
            }
            else
            {
                return string.Format("http://ai.source.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/",
                    (security.Code).ToString(), oldid, skin);
            }
        }
        /// <summary>
        /// Maps the index part of the converted text to drawing resource keys that DrawText looks
        /// up in Theme.Drawings.
        /// </summary>
        static Dictionary<string, string> _dictionaryJRLImgIndexToKey = new Dictionary<string, string>()
        {
            {"1","DrawingGroup.JLR1.New"},{"2","DrawingGroup.JLR2.New"},
            {"3","DrawingGroup.JLR3.New"},{"4","DrawingGroup.JLR4.New"},
            {"5","DrawingGroup.JLRYu.New"},{"6","DrawingGroup.JLRKuai.New"}
        };
    }
    /// <summary>
    /// Carries the security, its source URL and the hover rectangle from ResetCellData through
    /// DrawText to HitTest.
    /// </summary>
    public class SourceInfo
    {
        public Security security;
        public string Url;
        public Rect DrawRect;
    }
}
