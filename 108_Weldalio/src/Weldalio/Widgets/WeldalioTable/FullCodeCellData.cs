/*
 * Draws a security's code cell and, when the column is wide enough, up to two outlined tags at its
 * right edge, one for IsLgt and one for IsRzrq securities. Each DrawText pass records where the
 * tags landed in LgtRect and RzrqRect. HitTest compares mouse positions against those rectangles,
 * so hover detection reflects the most recent draw. A change in hover state changes the tag colors
 * on the next draw and opens or closes a popup whose charts are pointed at this row's security.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls;
using Weldalio.Sdk.ModuleModel;
using GalvoLin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using widgets;
using widgets.view;
using ThemeHelpers = Weldalio.Sdk.ThemeHelpers;
using SecurityExtension = Weldalio.Core.SecurityExtension;
using Weldalio.UI;
using Weldalio.UI.Controls;
using FieldExtension = Weldalio.Context.FieldExtension;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.WeldalioTable
{
    public class FullCodeCellData : CellDataBase
    {
        /// <summary>
        /// Hover flags written by HitTest and read by DrawTag to choose the brighter text and
        /// border brushes.
        /// </summary>
        bool IsEnterLgt = false;
        bool IsEnterRzrq = false;
        /// <summary>
        /// Rectangles of the tags as last drawn. They are reset to a zero-size rect at the origin
        /// whenever a tag is skipped or not drawn.
        /// </summary>
        public Rect RzrqRect = new Rect(0, 0, 0, 0);
        public Rect LgtRect = new Rect(0, 0, 0, 0);

        public FullCodeCellData(Security security)
        {
            UpdateSecurity(security);
        }

        public void UpdateSecurity(Security security)
        {
            this.Security = security;
            var preText = ShowText;
            var preForegroundKey = ForegroundKey;
            // The code string is replaced only when the 多显示证券名称 special config is on and the
            // security is an option or OTC fund; otherwise the plain code is shown.
            string Code = security.Code.ToString();

            if (Helpers.GetSpecialConfig(Functions.多显示证券名称, false))
            {
                if (security.Market.IsOption() || security.IsOtcFund())
                {
                    Code = StockNameCache.instance.GetOptionCodeByKey(security);
                }
            }

            this.ShowText = Code;
            // Securities in SelfStock get the SelfSecurityName brush, and all others get
            // SecurityName.
            ForegroundKey = SelfStock.Contains(security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
            InitFormattedText(preText, preForegroundKey);
        }

        public override void ResetCellData(Field field, Dictionary<Field, Object> fieldsData, IDDtos def)
        {
            // The field arguments are ignored: a reset only re-derives text and color from the
            // current Security, which picks up a change in SelfStock membership.
            UpdateSecurity(Security);
        }

        public override bool IsNeedUpdate(Security security, Field field, Dictionary<Field, object> fieldsData, IDDtos def)
        {
            // Depends only on the current color key and ignores every argument passed in.
            return ForegroundKey != BrushKeys.Gray8;
        }

        public override void DrawText(DrawingContext dc, IDDtos IDDtos, FormattedText formattedText, double posX, double posY, double textWidth)
        {
            base.DrawText(dc, IDDtos, formattedText, posX, posY, textWidth);
            // Below 95 pixels no tag is drawn, and both rectangles are zeroed so HitTest cannot
            // match a stale tag position.
            if (IDDtos.WeldalioWidth >= 95)
            {
                int intervalWidth = 4;
                // tagMaxWidth is passed by reference: the Lgt tag is placed first at the far right
                // and shrinks the width, so the Rzrq tag lands to its left.
                double tagMaxWidth = IDDtos.WeldalioWidth - intervalWidth;
                DrawTag(dc, posX, posY, true, Security.IsLgt(), IsEnterLgt, ref LgtRect, ref tagMaxWidth);
                DrawTag(dc, posX, posY, false, Security.IsRzrq(), IsEnterRzrq, ref RzrqRect, ref tagMaxWidth);
            }
            else
            {
                LgtRect = new Rect(0, 0, 0, 0);
                RzrqRect = new Rect(0, 0, 0, 0);
            }
        }

        private void DrawTag(DrawingContext drawingContext, double posX, double posY, bool lgt, bool draw, bool enter, ref Rect tagRect, ref double maxWidth)
        {
            if (draw)
            {
                int intervalWidth = 2;
                Brush groundBrush = enter ? Theme.Brushes[BrushKeys.Gray9] : Theme.Brushes[BrushKeys.Gray7];
                var tagTxt = lgt ? Theme.Languages.GetCurrentLanguageText("陆") : Theme.Languages.GetCurrentLanguageText("融");
                FormattedText ft = Theme.Fonts.MakeFormattedText(tagTxt,
                    groundBrush, Theme.Fonts[FontKeys.Smaller]);
                ft.SetFontWeight(FontWeights.Bold);

                // The tag is skipped once the remaining width cannot hold it; tagRect is then
                // zeroed.
                if (ft.Width > maxWidth)//移除，宽度不足
                {
                    tagRect = new Rect(0, 0, 0, 0);
                    return;
                }

                // Worked example: with maxWidth 96 and a 12-pixel tag text, the text starts at
                // posX + 82 and the border spans roughly posX + 80 to posX + 95. maxWidth then
                // drops by the border width plus 1, to about 80.
                double x1x2 = posX + maxWidth - ft.Width - intervalWidth;
                drawingContext.DrawText(ft, new Point(x1x2, posY + 1));

                Point p1 = new Point(x1x2 - intervalWidth, posY);
                Point p2 = new Point(posX + maxWidth - 1, posY + ft.Height);

                var colorKey = lgt ? (enter ? BrushKeys.Pink6 : BrushKeys.Pink3)
                : (enter ? BrushKeys.Blue6 : BrushKeys.Blue3);
                Pen pen = Theme.Pens.MakePen(colorKey, 1);
                // FixPoint adjusts both corners for the pen thickness before the rounded border is
                // drawn, and this rect is what HitTest later tests against.
                tagRect = new Rect(Theme.Pens.FixPoint(p1, pen.Thickness), Theme.Pens.FixPoint(p2, pen.Thickness));
                drawingContext.DrawRoundedRectangle(null, pen, tagRect, 2, 2);

                maxWidth = maxWidth - (tagRect.Width + 1);

            }
            else
            {
                // A tag that does not apply has its rect cleared through the ref parameter, which
                // clears the matching field on the instance.
                tagRect.X = 0;
                tagRect.Y = 0;
                tagRect.Height = 0;
                tagRect.Width = 0;
            }
        }

        /// <summary>
        /// Returns true only when the hover state of either tag changed, and sets IsMouseEnter when
        /// the point is inside either rectangle. The popup is touched only on a change, so repeated
        /// moves within one tag do nothing.
        /// </summary>
        public bool HitTest(Point mousePoint, ref bool IsMouseEnter)
        {
            bool isGetFocus = false;
            IsMouseEnter = false;
            bool temp = IsEnterRzrq;
            if (RzrqRect.Contains(mousePoint))
            {
                temp = true;
                IsMouseEnter = true;
            }
            else
            {
                temp = false;
            }
            if (IsEnterRzrq != temp)
            {
                IsEnterRzrq = temp;
                isGetFocus = true;
            }

            temp = IsEnterLgt;
            if (LgtRect.Contains(mousePoint))
            {
                temp = true;
                IsMouseEnter = true;
            }
            else
            {
                temp = false;
            }
            if (IsEnterLgt != temp)
            {
                IsEnterLgt = temp;
                isGetFocus = true;
            }
            if (isGetFocus)
            {
                // When both flags are set the Rzrq popup wins. The popup is anchored at the tag's
                // left edge, 8 pixels below its vertical centre.
                if (IsEnterRzrq)
                {
                    RefreshPopup(true, true, RzrqRect.X, RzrqRect.Y + RzrqRect.Height / 2 + 8);
                }
                else if (IsEnterLgt)
                {
                    RefreshPopup(true, false, LgtRect.X, LgtRect.Y + LgtRect.Height / 2 + 8);
                }
                else
                {
                    // Leaving both tags closes both popups; each call hides the tip only if its
                    // widget is visible.
                    RefreshPopup(false, true, 0, 0);
                    RefreshPopup(false, false, 0, 0);
                }
            }
            return isGetFocus;
        }

        void RefreshPopup(bool open, bool IsRzrq, double horizontalOffset, double verticalOffset)
        {
            // Without a host element there is nothing to anchor a tip to, so no popup is shown or
            // hidden.
            if (DepencyObject == null)
            {
                return;
            }
            if (open)
            {
                BlurryUserControl container = null;
                if (IsRzrq)
                {
                    container = GridCellPopupHelper.RzrqPopup;
                    RzrqSecuritySet(Security);
                    WeldalioBratenor.Current.SendShow(25201, "报价表", "融资融券");
                }
                else
                {
                    container = GridCellPopupHelper.LgtPopup;
                    LgtSecuritySet(Security);
                    WeldalioBratenor.Current.SendShow(25201, "报价表", "陆股通");
                }

                var win = TipService.ShowTip(DepencyObject, container, horizontalOffset, verticalOffset);
                if (win != null)
                {
                    // The first child of the tip window's parent grid becomes the blur target of
                    // the container.
                    UIElement dockParent = (win.Parent as System.Windows.Controls.Grid).Children[0];
                    SetTipTarget(container, dockParent);
                }
            }
            else
            {
                Widget isVisibleWidget = null;
                // Invoke runs the read synchronously on the application dispatcher, so
                // isVisibleWidget is set before the visibility check below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    isVisibleWidget = IsRzrq ? GridCellPopupHelper.RzrqWidget : GridCellPopupHelper.LgtWidget;
                });
                if (isVisibleWidget.IsVisible)
                {
                    TipService.HideTip(DepencyObject);
                }
            }
        }

        /// <summary>
        /// 陆股通关联查询
        /// </summary>
        void LgtSecuritySet(Security security)
        {
            // Every chart of the popup widget is pointed at the given security, which is how the
            // popup shows data for the hovered row.
            foreach (var chart in (GridCellPopupHelper.LgtWidget as IDataAnalysisConfigurable).Charts)
            {
                (chart as ISecuritySettable).Security = security;
            }
        }
        /// <summary>
        /// 融资融券关联查询
        /// </summary>
        void RzrqSecuritySet(Security security)
        {
            foreach (var chart in (GridCellPopupHelper.RzrqWidget as IDataAnalysisConfigurable).Charts)
            {
                (chart as ISecuritySettable).Security = security;
            }
        }

        private void SetTipTarget(BlurryUserControl container, UIElement dockParent)
        {
            // A null container is ignored, and the blur target is reassigned only when it differs.
            if (container != null && container.BlurContainer != dockParent)
            {
                container.BlurContainer = dockParent;
            }
        }
    }
}
