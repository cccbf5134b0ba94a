using Weldalio.Core;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Sdk.Interface
{
    /// <summary>
    /// Plugin interface for the security rank screen: title combo box, period field settings and
    /// selection.
    /// </summary>
    public interface ISecurityRankPluginSet
    {
        /// <summary>
        /// Hides the rank screen's top bar.
        /// </summary>
        void HideTopBar();

        /// <summary>
        /// 通用握手委托，在业务需要的时候对对象进行操作
        /// </summary>
        event Action<object,Security> CustomBusinessSecurityChanged;
        /// <summary>
        /// Returns the title combo box button so the host can attach to it.
        /// </summary>
        WeldalioSvgSecondaryBorderButton GetTitleComboxBtn();

        /// <summary>
        /// Maps each period key to the quote field shown for that period.
        /// </summary>
        Dictionary<int, Core.QuoteField> PeridoFieldConfig { get; }

        /// <summary>
        /// 用来保留之前的状态，不刷新页面，本质状态：需要研究一下是不是在数据层就已经请求
        /// </summary>
        bool IsNeedRequestByOrderChanged { get; set; }

        /// <summary>
        /// Raised with the name of the newly selected combo item.
        /// </summary>
        event Action<string> ComboSelectItemChanged;

        /// <summary>
        /// Selects the combo item that has this name.
        /// </summary>
        void ChangeSelectItemByName(string strName);
    }
}
