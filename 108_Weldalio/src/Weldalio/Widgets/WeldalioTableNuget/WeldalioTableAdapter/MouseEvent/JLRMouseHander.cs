/*
 * Handles mouse hover over JLR cells in the table by showing a source popup beside the cell's
 * text. ShowCellTip stores the panel and, on a text hit, configures SourcePopupHelper and shows
 * its browser control through TipService. Any other hit hides the popup. CloseTip and the hide
 * paths use the stored panel, so ShowCellTip must run before them.
 */
namespace Weldalio.Widgets.WeldalioTableNuget.WeldalioTableAdapter.MouseEvent
{
    using Weldalio.CompositeControl;
    using Weldalio.Sdk.Controls;
    using Weldalio.Table;
    using Weldalio.Widgets.WeldalioTable;
    using System.Windows;
    using System.Windows.Controls;
    internal class JLRMouseHander : IMouseEventHandler
    {
        private Panel _depencyObject;
        public void CloseTip()
        {
            TipService.HideTip(_depencyObject, true);
        }

        public bool IsCanShowTip(HitTestResult posision)
        {
            return posision == HitTestResult.Text;
        }

        public bool NeedRedraw(HitTestResult hitPostion, HitTestResult preHitTestResult)
        {
            return false;
        }

        public void ShowCellTip(HitTestResult hitPostion, Panel view, CellDataBase cellDataBase)
        {
            _depencyObject = view;
            if (cellDataBase is JLRCellData jlrCellData)
            {
                if (hitPostion == HitTestResult.Text)
                {
                    ShowSourceTip(jlrCellData.SourceInfo);
                }
                else
                {
                    HideSourceTip();
                }
            } 
        }

        private void ShowSourceTip(SourceInfo sourceInfo)
        {
            // An already visible popup is left as it is, so moving within the text does not
            // reposition it.
            if (SourcePopupHelper.PopupIsVisible())
            {
                return;
            }
            if (sourceInfo != null)
            {
                // Securities outside the nine listed markets get no popup, and any tip on the
                // panel is hidden.
                if (!sourceInfo.security.Market.IsOneOf(DataModel.Business.Markets.ShanghaiStockA, DataModel.Business.Markets.ShenzhenStockA, DataModel.Business.Markets.ShanghaiRisk, DataModel.Business.Markets.UsaNyse, DataModel.Business.Markets.UsaAmes, DataModel.Business.Markets.UsaNasdaqQ, DataModel.Business.Markets.UsaNasdaqS, DataModel.Business.Markets.HongkongStock, DataModel.Business.Markets.HongkongStockG))
                {
                    TipService.HideTip(_depencyObject, true);
                    return;
                }

                SourcePopupHelper.hover_field = "净利润";
                // A control with no width is given a 5 by 5 size before it is shown.
                if (SourcePopupHelper.PopCrowserControl.Width <= 0)
                {
                    SourcePopupHelper.PopCrowserControl.Width = 5d;
                    SourcePopupHelper.PopCrowserControl.Height = 5d;
                }

                string url = sourceInfo.Url;
                // The URL is written only when it differs from the current one.
                if (SourcePopupHelper.Url != url)
                {
                    SourcePopupHelper.Url = url;
                }

                SourcePopupHelper.security = sourceInfo.security;
                SourcePopupHelper.IsCustomOffset = true;
                Rect rect = sourceInfo.DrawRect;
                // The tip is anchored at the right edge of DrawRect, 3 above its vertical middle.
                // For example, a rect at X 100, width 40, Y 20, height 18 gives 140, 26.
                TipService.ShowTip(_depencyObject, SourcePopupHelper.PopCrowserControl, rect.X + rect.Width, rect.Y + rect.Height / 2 - 3, true);
            }
            else if (SourcePopupHelper.PopupIsVisible())
            {
                TipService.HideTip(_depencyObject, true);
            }
        }

        private void HideSourceTip()
        {
            if (SourcePopupHelper.PopupIsVisible())
            {
                TipService.HideTip(_depencyObject, true);
            }
        }

        public bool IsMouseInToolTip()
        {
            return SourcePopupHelper.IsInSourcePopup();
        }
    }
}
