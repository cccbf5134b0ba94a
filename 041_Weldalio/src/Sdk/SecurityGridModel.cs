using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.FuturePro;

namespace Weldalio.Sdk;

/// <summary>
/// Settings passed to SecurityGridHelper.CreateSecurityGridByType. Features default to off, except
/// go-to-quotation, block change, column restore and the five-level inquiry menu.
/// </summary>
public class SecurityGridModel
{
    #region 核心配置信息
    /// <summary>
    /// req block id
    /// </summary>
    public Block ReqBlock { get; set; }

    /// <summary>
    /// 展示市场Type
    /// </summary>
    public board_type BoardType { get; set; }

    /// <summary>
    /// 排序字段
    /// </summary>
    public QuoteField SortField { get; set; }

    /// <summary>
    /// 排序方式
    /// </summary>
    public SortOrder SortOrder { get; set; }

    /// <summary>
    /// DIY wrapGrid 显示名称
    /// </summary>
    public string GridDisplayName { get; set; } = string.Empty;

    /// <summary>
    /// 是否悬浮水平滚动条 
    /// </summary>
    public bool IsFloatHorizontalScrollbar { get; set; }

    /// <summary>
    /// 页面布局方向
    /// </summary>
    public WidgetGroupType WidgetGroupType { get; set; }

    /// <summary>
    /// 默认冻结列数
    /// </summary>
    public int DefaultFrozenColumnCount { get; set; } = 5;
    #endregion

    #region 团含组件能力
    
    /// <summary>
    /// 是否支持Grid表格的组件在菜单项添加方式
    /// </summary>
    public bool IsSupportColumnSet { get; set; }

    /// <summary>
    /// 是否支持定位组件
    /// </summary>
    public bool IsSupportLocateSecurity { get; set; }

    /// <summary>
    /// 是否支持筛选组件
    /// </summary>
    public bool IsSupportSecurityFilter { get; set; }

    /// <summary>
    /// 是否支持跳转组件
    /// </summary>
    public bool IsSupportGoToQuotationPage { get; set; } = true;
    
    /// <summary>
    /// 是否支持切换板块
    /// </summary>
    public bool IsSupportModifyBlock { get; set; } = true;
    
    /// <summary>
    /// 是否支持将列表添加至期权观察
    /// </summary>
    public bool IsSupportAddSecurityMenuItem { get; set; }

    /// <summary>
    /// 是否支持将品种添加至套利定价(默认为false)
    /// </summary>
    public bool IsSupportAddArbitrageMenuItem { get; set; }

    /// <summary>
    /// 现价标注
    /// </summary>
    public bool IsSupportMarkSortMenuItem { get; set; }
    
    /// <summary>
    /// 是否支打开委托下单菜单项
    /// </summary>
    public bool IsSupportOrderMenuItem { get; set; }

    /// <summary>
    /// 是否支持增加期现图标
    /// </summary>
    public bool IsSupportAddSecurityIcon { get; set; }

    /// <summary>
    /// 是否支持分时走势组件
    /// </summary>
    public bool IsSupportMiniTrend { get; set; }
    
    /// <summary>
    /// 是否支持Grid表格的恢复默认
    /// </summary>
    public bool IsSupportColumnRestore { get; set; } = true;
    
    /// <summary>
    /// 是否支持证券重复
    /// </summary>
    public bool IsSupportSecurityRepeat { get; set; } 

    /// <summary>
    /// 是否支持自动滚动Grid
    /// </summary>
    public bool IsSupportScrollGrid { get; set; }  

    #endregion

    #region 业务场景字段
    
    /// <summary>
    /// watch list类型配置项 新增期权观察
    /// </summary>
    public WatchListType CurrentWatchListType { get; set; }
    
    /// <summary>
    /// 是否委托下单菜单项（买卖五档）
    /// </summary>
    public bool IsSupportInquiryMenuItem { get; set; } = true;

    /// <summary>
    /// 是否为主力合约页面
    /// </summary>
    public bool IsFromMainContractPage { get; set; }

    /// <summary>
    /// 是否期权套利页面右键菜单
    /// </summary>
    public bool IsFromArbitrageRightMeun { get; set; }

    /// <summary>
    /// 是否绑定期权观察菜单页面右键菜单
    /// </summary>
    public bool IsFromOptionWatchRightMenu { get; set; }

    /// <summary>
    /// 是否来自自定义组件页面
    /// </summary>
    public bool IsFromDiyPageWidget { get; set; }

    /// <summary>
    /// 是否来自期货小图
    /// </summary>
    public bool IsFromSmallWindow { get; set; }

    /// <summary>
    /// 是否来自多商品组合页面
    /// </summary>
    public bool IsFromMultipleGridPage { get; set; }

    /// <summary>
    /// 窗口不可见时是否仍请求
    /// </summary>
    public bool ShouldRequestWhenInvisible { get; set; }
    
    #endregion

    #region 证券内置组合
    /// <summary>
    /// 除去Grid默认的组件表格类型（注入自定义组件类型 需要同时传入PaintGridComponentType和组件自定义参数对象）
    /// </summary>
    public Dictionary<PaintGridComponentType, GridComponentBaseParams> CustomComponentParams { get; set; }

    /// <summary>
    /// 注册证券类型
    /// </summary>
    public PaintGridType CurrentPaintGridType { get; set; }
    #endregion
}
