/*
 * Handles hover tips for full-code cells. Only the Rzrq and Lgt icons show a tip, and each opens a
 * shared popup whose charts are pointed at the hovered security. ShowCellTip stores the panel it
 * is given, and CloseTip, RefreshPopup and IsMouseInToolTip later use that panel as the tip owner.
 * The table asks NeedRedraw when the hit position changes.
 */
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.controls;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using Weldalio.UI;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.WeldalioTableNuget.WeldalioTableAdapter.MouseEvent
{
    class FullCodeMouseHander : IMouseEventHandler
    {
        /// <summary>
        /// Panel from the last ShowCellTip. It stays null until then, so CloseTip and
        /// IsMouseInToolTip do nothing before the first tip.
        /// </summary>
        System.Windows.Controls.Panel _depencyObject;
        public void CloseTip()
        {
            if (_depencyObject != null && _depencyObject.IsVisible)
            {
                WeldalioTable.TipService.HideTip(_depencyObject);
            }

        }

        public bool IsCanShowTip(HitTestResult posision)
        {
            return (posision == HitTestResult.RzrqIcon)
                || (posision == HitTestResult.LgtIcon);
        }

        public bool NeedRedraw(HitTestResult hitPostion, HitTestResult preHitTestResult)
        {
            // Examples: Cell to Cell returns false; Cell to LgtIcon returns true; RzrqIcon to Cell
            // or IwencaiCell returns true; RzrqIcon to any other position returns false.
            if (hitPostion == preHitTestResult)
            {
                return false;//与之前状态一样则不刷新
            }

            if (IsCanShowTip(hitPostion)) //可显示
            {
                return true;
            }
            else
            {
                return IsCanShowTip(preHitTestResult) && (hitPostion == HitTestResult.Cell || hitPostion == HitTestResult.IwencaiCell);//如果之前是可显示，则返回Cell，则一定要刷新
            }

        }

        public void ShowCellTip(HitTestResult hitPostion, Panel view, CellDataBase cellDataBase)
        {
            _depencyObject = view;
            if (hitPostion == HitTestResult.RzrqIcon) //融资融券
            {
                // Assumes the cell is FullCodeCellData. The popup is anchored at the icon's left
                // edge, 8 units below its vertical centre; for a rect with Y 10 and height 20, the
                // offset is 28.
                var rect = (cellDataBase as FullCodeCellData).RzrqRect;
                RefreshPopup(cellDataBase.Security, true, rect.X, rect.Y + rect.Height / 2 + 8);
            }
            else if (hitPostion == HitTestResult.LgtIcon) //陆股通 
            {
                var rect = (cellDataBase as FullCodeCellData).LgtRect;
                RefreshPopup(cellDataBase.Security, false, rect.X, rect.Y + rect.Height / 2 + 8);
            }
            else
            {
                // Any other hit position hides the tip for this panel.
                WeldalioTable.TipService.HideTip(_depencyObject);
            }
        }

        private void RzrqSecuritySet(Security security)
        {
             
            // Every chart of the shared widget is cast to ISecuritySettable and given the hovered
            // security.
            foreach (var chart in (GridCellPopupHelper.RzrqWidget as IDataAnalysisConfigurable).Charts)
            {
                (chart as ISecuritySettable).Security = security;
            }
        }

        private void LgtSecuritySet(Security security)
        { 
            foreach (var chart in (GridCellPopupHelper.LgtWidget as IDataAnalysisConfigurable).Charts)
            {
                (chart as ISecuritySettable).Security = security;
            }
        }

        void SetTipTarget(Weldalio.UI.Controls.BlurryUserControl container, UIElement dockParent)
        {
            if (container != null)
            {
                // The blur container is reassigned only when it differs from the current one.
                if (container.BlurContainer != dockParent)
                {
                    container.BlurContainer = dockParent;
                }
            }

        }
         
        void  RefreshPopup(Security security, bool IsRzrq, double horizontalOffset, double verticalOffset)
        {
            // Without an owner panel there is nothing to anchor the popup to.
            if (_depencyObject == null)
                return;
            Weldalio.UI.Controls.BlurryUserControl popup = null;
            if (IsRzrq)
            {
                popup = GridCellPopupHelper.RzrqPopup;
                RzrqSecuritySet(security);
                // Reports the popup being shown. The other branch uses the same event id, and only
                // the second label differs.
                WeldalioBratenor.Current.SendShow(25201, new[] { "报价表", "融资融券" });

            }
            else
            {
                popup = GridCellPopupHelper.LgtPopup;
                LgtSecuritySet(security);
                WeldalioBratenor.Current.SendShow(25201, new[] { "报价表", "陆股通" });
            }
            var globTip = WeldalioTable.TipService.ShowTip(_depencyObject, popup, horizontalOffset, verticalOffset);
            //找到图表动态挂靠的看起来一起更舒服
            if (globTip != null)
            {
                // The first child of the tip's parent Grid becomes the popup's BlurContainer.
                var gtid_container = (globTip.Parent as Grid);
                var ddeContainer = gtid_container.Children[0];
                SetTipTarget(popup, ddeContainer);
            }
        } 

        public bool IsMouseInToolTip()
        {
            System.Windows.DependencyObject maybe_parent = _depencyObject;
            if (maybe_parent == null)
            {
                return false;
            }
            // Finds the global tip through the nearest ancestor that implements
            // IGloabalTipInterface. A hidden or zero-width tip counts as not under the mouse.
            var gtTip = maybe_parent.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
            if (gtTip != null && gtTip.IsVisible && gtTip.ActualWidth > 0)
            {
                var pointOnScreen = System.Windows.Forms.Cursor.Position;
                var pointInScreen = gtTip.PointFromScreen(new Point(pointOnScreen.X, pointOnScreen.Y));
                // Converts the WinForms screen cursor position into the tip's coordinates. The
                // right and bottom edges are excluded: with a width of 200, x = 200 is outside.
                var isInTip = pointInScreen.X >= 0 && pointInScreen.Y >= 0 && pointInScreen.X < gtTip.ActualWidth && pointInScreen.Y < gtTip.ActualHeight;
                return isInTip;
            }

            return false;
        }
        

    }
}
