using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 跳转多股模块页面
    /// </summary>
    class MultiStock : Singleton<MultiStock>, IMultiStock
    {
        /// <summary>
        /// 跳转多股模块页面
        /// </summary>
        /// <param name="block">带跳转的板块</param>
        /// <param name="securities">带跳转的标的集合</param>
        /// <param name="security">带跳转的股票</param>
        /// <param name="row">行大小</param>
        /// <param name="col">列大小</param>
        public void OpenMutiStock(Block block, List<Weldalio.Core.Security> securities, Weldalio.Core.Security security, int row, int col)
        {
            // Switches to the page before raising events, so the multi-stock page is there to
            // receive them.
            ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);

            // If the main window is not a WeldalioWindow, only the page switch happens and the
            // securities and grid size are ignored.
            var weldalio = Application.Current.MainWindow as WeldalioWindow;

            if (weldalio != null)
            {
                var arg = new LastSecuritiesArgs()
                {
                    block_id = Blocks.even_plate_ladder,
                    lastSecurities = securities,
                    CurrentSecurity = security,
                };

                // The block is always even_plate_ladder; the block argument is not used.
                weldalio.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.PageChange, arg);

                var mutiStock = new MutiStockCountChangeArgs()
                {
                    col = col,
                    row = row,
                };

                // Sent after the securities so the grid size change applies to the list just set.
                weldalio.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.CrossChange, mutiStock);
            }
        }
    }
}
