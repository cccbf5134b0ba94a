/*
 * The handler keeps the hovered field, URL and security in SourcePopupHelper's static state and
 * shows its browser control as a tip beside the cell. Because that state is shared, each hover
 * overwrites what the previous one set.
 */
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.WeldalioTableNuget.WeldalioTableAdapter.MouseEvent
{
    /// <summary>
    /// Hover handler for indicator (Iwencai/Telsatix) cells. It opens a browser popup with the
    /// indicator's source page, built from the security, the indicator name and its timestamp.
    /// </summary>
    class IwencaiMouseHander : IMouseEventHandler
    {
        /// <summary>
        /// Panel from the last shown tip, used by CloseTip.
        /// </summary>
        System.Windows.Controls.Panel _depencyObject;
        public void CloseTip()
        {
            if (_depencyObject != null && _depencyObject.IsVisible)
            {
                WeldalioTable.TipService.HideTip(_depencyObject, true);
            }
        }

        public bool IsCanShowTip(HitTestResult posision)
        {
            return posision == HitTestResult.IwencaiCell;
        }

        public bool IsMouseInToolTip()
        {
            return SourcePopupHelper.IsInSourcePopup();
        }

        public bool NeedRedraw(HitTestResult hitPostion, HitTestResult preHitTestResult)
        {
            // Returns true on every move over an indicator cell, even when the previous position
            // was the same.
            return hitPostion == HitTestResult.IwencaiCell;
        }

        public void ShowCellTip(HitTestResult hitPostion, Panel view, CellDataBase cellDataBase)
        {
            // Plain cells, and cells that are not WencaiCellData, close the tip instead.
            if (hitPostion == HitTestResult.Cell || !(cellDataBase is WencaiCellData cellData))
            {
                CloseTip();
                return;
            }
            _depencyObject = view;
            var field = cellDataBase.Field;
            string timeSpan = String.Empty;
            // Only these two field types set hover_field and the timestamp. For any other type the
            // previous hover_field is kept and the timestamp stays empty.
            if (field is IwencaiField iwencaiField)
            {
                SourcePopupHelper.hover_field = iwencaiField.index_name;
                timeSpan = iwencaiField.timestamp;
            }
            else if (field is Weldalio.Sdk.Datas.Telsatix.TelsatixField telsatixField)
            {
                SourcePopupHelper.hover_field = telsatixField.IndexName;
                timeSpan = telsatixField.Timestamp;
            }
          
            //先赋一个值，防止加载报错
            if(SourcePopupHelper.PopCrowserControl.Width <= 0 )
            {
                SourcePopupHelper.PopCrowserControl.Width = 5;
                SourcePopupHelper.PopCrowserControl.Height = 5;
            }
            string url = GetUrl(cellDataBase.Security, SourcePopupHelper.hover_field, timeSpan);
            // The URL is assigned only when it changes, so hovering the same cell again does not
            // set it twice.
            if (SourcePopupHelper.Url != url)
            {
                SourcePopupHelper.Url = url;
            }
            SourcePopupHelper.security = cellDataBase.Security;
            // The tip is anchored at the cell's right edge and vertical middle. For X 100, width
            // 60, Y 20 and height 30, it is placed at (160, 35).
            WeldalioTable.TipService.ShowTip(_depencyObject, SourcePopupHelper.PopCrowserControl, cellData.DrawRect.X + cellData.DrawRect.Width, (cellData.DrawRect.Y + cellData.DrawRect.Height / 2), true);
        }
        

        private string GetUrl(Security security, string indexName, string timestamp)
        {
            string ucSkin = TableServiceProvider.Instance.ColorKeyConvert.GetWebTheme();
            string market = security.Market.Info.OldID.ToString();
            // Only the index name is escaped, and a null name becomes empty. The code, timestamp,
            // market OldID and web theme are inserted as they are.
            return string.Format("http://trace.quotes.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/", security.Code, Uri.EscapeDataString(indexName ?? string.Empty), timestamp, market, ucSkin);
        }
    }
}
