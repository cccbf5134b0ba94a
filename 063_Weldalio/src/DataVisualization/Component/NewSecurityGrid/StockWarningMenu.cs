/*
 * Supplies a grid context-menu item that opens the add-warning dialog for the security selected
 * when the menu opened. On click, it fetches realtime values for WarnManager's field list and
 * wraps them in RealtimeReplyData. It then passes them to WarnControlManager, together with the
 * owner window of the grid the menu was placed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Flight.Sdk.DataModels;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.CompositeControl;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Warn;
using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    /// <summary>
    /// 股市预警。
    /// </summary>
    internal class StockWarningMenu : MenuItem, IPaintGridMenuItem
    {
        #region Properties

        /// <summary>
        /// Remains BadSecurity until a menu opening records a selection; the click handler is
        /// guarded by an IsNullOrBad check on it.
        /// </summary>
        private Security _selectedSecurity = Security.BadSecurity;
        private string _headerTextKey = "Charting.StockWarningFuture";

        public string HeaderTextKey
        {
            get { return this._headerTextKey; }
            set
            {
                this._headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        #endregion

        #region Constructor

        public StockWarningMenu()
        {
            this.HeaderTextKey = this._headerTextKey;
            this.Click += this.StockWarningMenu_Click;
        }
        
        #endregion

        #region Implementations

        /// <summary>
        /// Declared async void, so any exception, including one from the realtime request, is
        /// caught and logged here.
        /// </summary>
        private async void StockWarningMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this._selectedSecurity.IsNullOrBad())
                {
                    // The grid widget is found as the PlacementTarget of the ContextMenu
                    // containing this item, and it supplies the dialog's owner window.
                    var topContextMenu = (sender as FrameworkElement).GetNearestLogicalParentWithType<ContextMenu>();
                    var widget = topContextMenu.PlacementTarget as Widget;
                    BratenorControl.SendActionInPage(24980, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "股票预警", "右键");

                    var result = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(this._selectedSecurity, WarnManager.list_fields.Select(item=>item));
                    // The reply data is built from the result before Reset is called on that
                    // result.
                    var realtimeData = new RealtimeReplyData(result, WarnManager.list_fields);
                    result.Reset();
                    WarnControlManager.OpenAddWarnDialog(this._selectedSecurity, realtimeData, true,widget.GetOwnerWindow());
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "StockWarningMenu_Click.StockWarningMenu", "");
            }
        }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            // Only the first selected security is kept; an empty list stores null.
            this._selectedSecurity = selectedSecurities.FirstOrDefault();
        }

        #endregion
    }

}
