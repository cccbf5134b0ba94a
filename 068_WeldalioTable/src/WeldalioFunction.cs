namespace Weldalio.Table
{
    /// <summary>
    /// Members are not given explicit values, so each one's number depends on its position;
    /// inserting or reordering members changes the numbers of the members after it.
    /// </summary>
    public enum WeldalioFunction
    {
        /// <summary>
        /// no_func is the first member and so has the value 0, which makes it the default of an
        /// uninitialized field.
        /// </summary>
        no_func,            //无功能
        add_chart_title_expand_func,    //添加K线标题展开收起功能
        add_security_grid_head_setting_func, // 添加百宝箱设置表头列功能，公用一下
        add_chart_title_code_type, // 主要是添加K线图右键显示或者隐藏代码分类功能
        hide_chart_title_code_type, // 隐藏分类
        show_chart_title_code_type, // 显示分类
        releted_page_double_click_setting_func,          // 表格双击联动设置
        unactive_unsell_func,           //在板块提示、涨跌提示、信号提示、分价表、走马灯中，对不是卖出相关的标签双击时为非活动
        datagrid_first_unsell_func,     //专用于雷达表在板块提示、涨跌提示、信号提示、分价表中响应选中功能后，走马灯标签非活动状态
        datagrid_first_focus_func,      //专用于雷达表仅在个股页面响应选股切换的功能（主要用于处理从选股页跳转回个股页表格需要闪烁和选中第一条）
        datagrid_BlockSame_func,      	//专用于雷达表仅在本板块同股切换代码功能
        float_horizontal_scrollbar,     //专用于浮动横向滚动条快速调用功能
        datagrid_second_focus_func,     //专用于雷达表仅在走马灯闪烁选中第二条业务功能
        datagrid_clear_data,            //专用于雷达表仅在无数据/板块为空时候选中状态清空状态
        re_update_trend_and_ma,			//专用于四个页面响应VIP状态改变（重新更新分时走势和指标页面）
        foreign_auto_add_list_head,		//专用于四个页面雷达表的报升势业务功能
        futures_stock_link,			//专用于表格表头涨跌幅和涨跌额切换股期联动业务功能
        CastIndexStock,			//专用于表格投射叠加投射股票代码和投射指数所对应的业务功能（用于设置投射股票和投射指数的联动功能）
        strategy_stock_mode,		//专用于所有选股功能
        MiancontractorKind,			//专用于主力合约种类代码选股功能
        MiancontractorList,			//专用于主力合约列表代码选股功能
        second_futures_stock_link,	//专用于浮动炒股页面涨跌幅/涨跌额切换股期联动功能
        add_multi_trend_contros,	//添加左右箭头头控件在多股同列时间排序控件上专用于快速左右切换同列股票进行排序业务功能
        releted_page_unlinkage,		//表格联动键盘“V”键添加联动或去除联动业务功能
        set_in_quotion_page,		//专用于将模型页面切换到行情页面（主要用于外挂热门概念详情页进入选股页面的业务功能）
        Industry_in_quotion_page,	//专用于将模型页面切换到行情页面（主要用于百宝箱->分类行情页进入默认报价排名页面）
        GetTopperParent,			//专用于获取最上级父控件为IMainView的功能，主要用于下拉菜单弹出之后获取当前窗体语言
        ShowMiniTrend,				//专用于禁用风格切换功能
        futures_mutiples_page,		//用于实现所有和期货倍数页面切换功能
        futures_main,				//专用于固定历史数据查看界面建议设置期货倍数（实现在历史数据界面固定（左下角）
        block_custom_sorting,		//专用于板块表适配涨跌幅和涨跌额设置页面（主要用于在板块页面设置指标的时候也适配涨跌幅和涨跌额设置页面）
        market_custom_sorting,		//市场概况表适配涨跌幅和涨跌额设置页面（主要用于在市场页面设置指标的时候也适配涨跌幅和涨跌额设置页面）
        uk_market,              //专用于英股页面
        new_three_self,			//专用于新三板页面用于显示自写股及自选股功能
        option_second,			//专用于期权页面（自写股功能及期权二期功能）
        new_three_new,			//专用于新三板和英股页面（新股功能）
        new_three_add,			//专用于八大金刚列表表头新三板合并信息
        quamevik_for_option,			//专用于商品和期货页面（自购标的物及合约乘数功能——复权功能）
        call_option,			//专用于期权页面（期权认购数量功能）
        put_option,				//专用于期权页面（期权认沽数量功能）
        option_exercise_price,	//专用于期权页面（期权行权价功能）
        FuturesSelfStock,		//期货自写股功能
        StockSelfStock,			//股票自写股功能
        BothSelfStock,			//股票和期货自写股功能
        AddStockRecommendClock,	//专用于周期页面使用（实现股神推荐功能）
        DataFromGarvitiaExe,		//实现数据来源于 同顺exe进程的自写股功能
        ShowWaterEffect,		//实现鼠标划过页面显示等待按钮
        CellAddSecurity,		//实现雷达表模糊证券代码，如果在CountNum中查找不到则在沪深两市全市场查找
        LocalStrategyStockMode,		//专用于自定义选股功能
        CompressRowHeight,		//压缩行高功能
        SupportSortSettting,	//是否支持删除和排序功能
        NotifyBeginEdit,		//变换列等操作，通知数据表格编辑开始
        NotifyEndEdit,			//变换列等操作，数据表格编辑结束
        ReSelectSecurity,			//重新选股
        SpecialGrid,		//特殊表格 目前是 竞价页面使用
        /// <summary>
        /// FuturesMutiplesPage is a separate member from futures_mutiples_page and has its own
        /// value.
        /// </summary>
        FuturesMutiplesPage,		//专用于进入或退出期货倍数功能	
    }
}
