/*
 * Declares shared types for the security grid. GridState marks whether the grid is idle or
 * switching securities. Three public delegates carry iwencai header changes and reply
 * notifications. An internal delegate passes head_scheme_selected_change_EventArgs when the board
 * type changes, and an internal NotifyMessageCode holds ThemeLanguageChanged.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using Weldalio.Core.Data;
using module;
using module.consts;
using module.market;
using module.reactive;
using module.data.serverData2;
using Module.SecurityList;
using Client.Core.Loading;
using Client.Core.Themes;
using System.Windows.Threading;
using handler = Client.Core.LoadRequestHandler;
using ShowModule.IWencai;
using module.unitrade;
using Microsoft.Practices.Composite.Events;
#region 设置P3sReVision
using module.auth;
using module.data;
using Module.SecurityGrid;
using Client.Core;
using Client.Core.Common;
using Client.Core.Workspaces;
using Client.Infomine;
using Module.GridFieldGroup;
using Modules.QuotationData.Extend.Base;
using Modules.AttractInvestment;
using Module.Charting;
using Security_Grid;
using Client.Core.Toolkit;
using Weldalio.Sdk.Config;
using Module.Notification;
using Mr.Base.CommonControl.controls;
using ClientForm.Parallel;
#endregion

namespace Module.SecurityGrid
{
    #region sub_method
    /// <summary>
    /// 行情表格为使用情况
    /// </summary>
    public enum GridState
    { 
        /// <summary>
        /// 默认情况
        /// </summary>
        Nomal,

        /// <summary>
        /// 行情表格正在切换证券中
        /// </summary>
        GridSecuritesChanging
    }

    /// <summary>
    /// Handlers receive the whole changed header list. The delegate sets no rule for null or empty
    /// lists.
    /// </summary>
    public delegate void IwencaiHeaderEventHandler(List<IwencaiField> HeadChanged);

    /// <summary>
    /// Both reply delegates take no arguments and return nothing, so a handler learns only that a
    /// reply happened.
    /// </summary>
    public delegate void QuotationReplyEventHandler();
    public delegate void IwencaiReplyEventHandler();

    internal delegate void BoadTypeChangedHandler(head_scheme_selected_change_EventArgs args);

    internal enum NotifyMessageCode
    {
        ThemeLanguageChanged,
    }
    #endregion
}
