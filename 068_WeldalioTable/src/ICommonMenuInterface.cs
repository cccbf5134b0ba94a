/*
 * Contract for a shared menu provider. It creates a mark control, prepares it and handles its
 * clicks against a list of securities, and fills a block menu item for stocks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Table.BaseModel;

namespace Weldalio.Table
{
    /// <summary>
    /// 公共菜单接口
    /// </summary>
    public interface ICommonMenuInterface
    {
        /// <summary>
        /// 获取标记成功
        /// </summary>
        UserControl GetNewMarkControl();

        /// <summary>
        /// 标记菜单初始化显示的时候 
        /// </summary>
        /// <param name="markControl"></param>
        /// <param name="listSecurities"></param>
        void OnMarkMenuShow(UserControl markControl, List<Security> listSecurities);

        /// <summary>
        /// 标签菜单点击
        /// </summary>
        bool OnMarkMenuClick(UserControl markControl, List<Security> listSecurities, FrameworkElement target, IMenuFunctionHandler menuFunctionHandler);

        /// <summary>
        /// Securities come through a delegate, so the implementation chooses when to obtain the
        /// list.
        /// </summary>
        void InitStockBlockItems(MenuItem menuItem, Func<List<Security>> func);
    }
}
