/*
 * Handles hover over security-name cells. On the name text it opens the shared chart popup for
 * that security, positioned by a custom placement callback. On the remark mark it shows the
 * security's sticky note as a bubble, and any other hit hides the tip. ShowCellTip stores the cell
 * and panel that CloseTip and the placement callback read later. Placement therefore uses
 * whichever cell was stored last.
 */
namespace Weldalio.Widgets.WeldalioTableNuget.WeldalioTableAdapter.MouseEvent
{
    using Weldalio.Context;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk.Misc;
    using Weldalio.Table;
    using Weldalio.Widgets.WeldalioTable;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    internal class SecurityNameHandler : IMouseEventHandler
    {
        /// <summary>
        /// Holds the last sticky note shown; it is replaced only when a note is found.
        /// </summary>
        public SecurityStickyNote Lbl_StickyNote;
        private SecurityNameCellData _securityNameCellData;
        private Panel _denpendencyObject;

        public void CloseTip()
        {
            TipService.HideBubble();
            TipService.HideTip(_denpendencyObject,false);
            TipService.SetChartPopupOpen(false);
        }

        public bool IsCanShowTip(HitTestResult posision)
        {
            return posision == HitTestResult.NameText || posision == HitTestResult.RemarkMark;
        }

        public bool IsMouseInToolTip()
        {
            return false;
        }

        public bool NeedRedraw(HitTestResult hitPostion, HitTestResult preHitTestResult)
        {
            return false;
        }

        public void ShowCellTip(HitTestResult hitPostion, Panel view, CellDataBase cellDataBase)
        {
            _securityNameCellData = cellDataBase as SecurityNameCellData;
            _denpendencyObject = view;
            if (hitPostion == HitTestResult.NameText)
            {
                (TipService.ChartWidget as ISecuritySettable).Security = _securityNameCellData.Security;
                TipService.ChartTipPopup.Placement = PlacementMode.Custom;
                TipService.ChartTipPopup.PlacementTarget = view;
                // The callback is set on every show and reads the stored cell at the moment WPF
                // asks for positions.
                TipService.ChartTipPopup.CustomPopupPlacementCallback = OnCustomPopupPlacement;

                TipService.MouseRect = _securityNameCellData.TextRect;
                TipService.SetChartPopupOpen(true);
            }
            else if (hitPostion == HitTestResult.RemarkMark)
            {
                // With no sticky note manager, or no note for the security, the tip is hidden and
                // no bubble is shown.
                SecurityStickyNote note = WidgetPluginService.StickyNoteManager?.GetStickyNote(cellDataBase.Security);
                if (note != null)
                {
                    Lbl_StickyNote = note;
                }
                else
                {
                    TipService.HideTip(view, false);
                    return;
                }

                Rect _markerRect = _securityNameCellData.MarkerRect;
                TipService.ChartTipPopup.IsOpen = false;//不放这里气泡气泡会被弹出框的出现挡住不出现
                TipService.BubbleRect = _securityNameCellData.MarkerRect;
                TipService.ShowBubble(view, Lbl_StickyNote, _markerRect.Right, _markerRect.Bottom, _securityNameCellData.ShowText);
            }
            else
            {
                TipService.HideTip(view,false);
            }            
        }

        private CustomPopupPlacement[] OnCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // Four candidates, in order: left of the cell below the text, left of the cell above
            // the text, right of the cell below the text, and right of the cell above the text.
            CustomPopupPlacement[] placements = new CustomPopupPlacement[4];
            if (_securityNameCellData == null)
            {
                // Without a stored cell, all four entries keep their default values.
                return placements;
            }

            Rect rect = _securityNameCellData.FullRect;
            Rect textRect = _securityNameCellData.TextRect;
            // Cell coordinates are multiplied by OS.dpi_scale. For example, with Left 300, padding
            // 6, scale 1.5 and popup width 300, the left candidates start at x = 294 × 1.5 − 300 =
            // 141.
            double scale = OS.dpi_scale;
            int padding = 6;

            placements[0] = new CustomPopupPlacement(new Point((rect.Left - padding) * scale - popupSize.Width, textRect.Bottom * scale), PopupPrimaryAxis.Horizontal);
            placements[1] = new CustomPopupPlacement(new Point((rect.Left - padding) * scale - popupSize.Width, textRect.Top * scale - popupSize.Height), PopupPrimaryAxis.Horizontal);

            placements[2] = new CustomPopupPlacement(new Point(rect.Right * scale, textRect.Bottom * scale), PopupPrimaryAxis.Horizontal);
            placements[3] = new CustomPopupPlacement(new Point(rect.Right * scale, textRect.Top * scale - popupSize.Height), PopupPrimaryAxis.Horizontal);

            return placements;
        }
    }
}
