/*
 * Declares ResultType, whose member comments give the display states of a result grid: normal
 * sorting, no strategy chosen, loading, no result, and no result in the expanded edit layout.
 * IResultSettable exposes one read-write GridResult property of that type.
 */
using ClientForm.Parallel;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Data;
using Weldalio.Sdk.log;
using Weldalio.Sdk.ModuleModel;
using module;
using module.data;
using module.unitrade;
using module.reactive;
using Module.CommonTreeView;
using Security_List;
using System.Windows.Controls;
using Client.Core.Themes;
using Weldalio.Core.warmCheck;
using Modules.QuotationData.Export;
using System.Windows;
using Weldalio.Sdk.Math;
using Multilanguage;
using ShowModule.IWencai;
using module.auth;
using Module.Charting.algorithm;
using handler = Client.Core.LoadRequestHandler;
using module.KeyEvent;
using Module.SecurityList;
using module.dataCenter;
using Module.SecurityGrid;
using Player.Core.Modules.Trade;
using module.trade.strategy;
using Weldalio.Sdk.warn;
using Module.Notification;
using module.dataCenter.f10.HSFund;
using Module.Charting.tools_graphic;
using Client.Core.Modules.QuotationData.common;
using module.market;
using Modules.Trade.Extend;
using Newtonsoft.Json.Linq;
using module.dataCenter.f10.TrendAnalysis;
using Module.CommonTreeView;
using security_list;

namespace Module.TorteLio
{
    #region Submethods

    /// <summary>
    /// Nomal is first, so it is the value of an unset ResultType.
    /// </summary>
    public enum ResultType
    {
        Nomal,//普通排序
        NoStrategy,//未选择策略提示
        Lodding,//策略加载中，正在加载股票数据（网络圈）
        NoResult,//暂无结果
        NoResultEditMode//暂无结果（展开编辑版）

    }
    public interface IResultSettable
    {
        ResultType GridResult { get; set; }
    }
    #endregion
}
