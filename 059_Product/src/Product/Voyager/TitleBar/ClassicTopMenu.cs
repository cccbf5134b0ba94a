/*
 * Builds the classic menu bar from a static tree of labels. Each Make…Node method returns one
 * top-level MenuNode. Its children are plain labels, separators, or further MenuNode lists that
 * form submenus. MakeMainMenu turns each tree into a menu item with ToMenuItem and adds it to a
 * WPF Menu in bar order, and the constructor sets that Menu as the control's content. The methods
 * share no state, so changing one menu means editing only its own method.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.TitleBar
{
    /// <summary>
    /// 传统顶部菜单
    /// </summary>
    class ClassicTopMenu : UserControl
    {
        public ClassicTopMenu()
        {
            // The menu is built once, at construction. No field keeps the node trees, only the
            // Menu made from them.
            this.Content = MakeMainMenu();
        }

        Menu MakeMainMenu()
        {
            // The order here is the left-to-right order on the menu bar: 10 entries, from 系统
            // (system) to 帮助 (help). To add a menu, write a new Make…Node method and insert its
            // ToMenuItem result at the wanted position in this list.
            return new Menu
            {
                Items =
                {
                    MakeSystemNode().ToMenuItem(),
                    MakePriceNode().ToMenuItem(),
                    MakeAnalyzeNode().ToMenuItem(),
                    MakeExtendQuoteNode().ToMenuItem(),
                    MakeLevel2Node().ToMenuItem(),
                    MakeTradeAgentNode().ToMenuItem(),
                    MakeAINode().ToMenuItem(),
                    MakeToolsNode().ToMenuItem(),
                    MakeInfoNode().ToMenuItem(),
                    MakeHelpNode().ToMenuItem()
                }
            };
        }

        /// <summary>
        /// 系统 is a flat list of 20 labels. Three separators split it into groups of 6, 2, 3 and 9.
        /// Connection and data actions come first, then page saving, then printing and image
        /// output, and last the application-level actions ending in 退出 (exit).
        /// </summary>
        MenuNode MakeSystemNode()
        {
            // Each divider is its own new Separator(). A WPF element can have only one parent, so
            // one shared instance could not be shown in more than one place.
            return new MenuNode("系统", new List<MenuNode>
            {
                new MenuNode("连接请求"),
                new MenuNode("断开连接"),
                new MenuNode("显示服务器连接信息"),
                new MenuNode("数据修正"),
                new MenuNode("重新初始化"),
                new MenuNode("更新用户权限"),
                new MenuNode(new Separator()),
                new MenuNode("保存页面"),
                new MenuNode("页面恢复默认"),
                new MenuNode(new Separator()),
                new MenuNode("打印..."),
                new MenuNode("页面打印设置"),
                new MenuNode("输出到图片"),
                new MenuNode(new Separator()),
                new MenuNode("自动翻页"),
                new MenuNode("全屏显示"),
                new MenuNode("软件升级"),
                new MenuNode("还原到上一个版本"),
                new MenuNode("关于..."),
                new MenuNode("新版本说明"),
                new MenuNode("重新登录"),
                new MenuNode("自动登录"),
                new MenuNode("退出")
            });
        }

        /// <summary>
        /// 报价 is the largest and deepest tree. Its top level holds 10 submenus and several plain
        /// entries, split by six separators into seven groups. Submenus nest up to three levels
        /// below the bar, for example 报价 → 股转系统（新三板） → 两网及退市 → 两网及退市A股. The ranking lists are not
        /// parallel: 涨幅排名 has 13 entries and 综合排名 has 12, since the second begins with a plain 综合排名
        /// and has no fixed-income entry.
        /// </summary>
        MenuNode MakePriceNode()
        {
            // Labels repeat across branches. 沪深A股 appears under 沪深股票, 主力增仓 and 资金流向. 中小板 and 创业板
            // appear under both 沪深指数 and 沪深股票, and 2股 and 4股 appear under both 多股同列 and 分时K线同列. An
            // entry is therefore told apart by its path, not by its text. 主力增仓 and 资金流向 have the
            // same eight children, but each is built as a separate list, so editing one does not
            // change the other.
            return new MenuNode("报价", new List<MenuNode>
            {
                new MenuNode("自选报价"),
                new MenuNode("自选同列"),
                new MenuNode(new Separator()),
                new MenuNode("沪深指数", new List<MenuNode>
                {
                    new MenuNode("重要指数"),
                    new MenuNode("沪深指数"),
                    new MenuNode("沪深指数对比"),
                    new MenuNode(new Separator()),
                    new MenuNode("上证系列"),
                    new MenuNode("上证分类"),
                    new MenuNode("深证系列"),
                    new MenuNode("深证分类"),
                    new MenuNode("中证系列"),
                    new MenuNode(new Separator()),
                    new MenuNode("沪深300"),
                    new MenuNode("中小板"),
                    new MenuNode("创业板"),
                    new MenuNode("中证流通"),
                    new MenuNode("深证100R")
                }),
                new MenuNode("上证指数"),
                new MenuNode("深证成指"),
                new MenuNode(new Separator()),
                new MenuNode("涨幅排名", new List<MenuNode>
                {
                    new MenuNode("沪深A股涨幅排名"),
                    new MenuNode("上海A股涨幅排名"),
                    new MenuNode("深圳A股涨幅排名"),
                    new MenuNode("上海B股涨幅排名"),
                    new MenuNode("深圳B股涨幅排名"),
                    new MenuNode("上海债券涨幅排名"),
                    new MenuNode("深圳债券涨幅排名"),
                    new MenuNode("上海基金涨幅排名"),
                    new MenuNode("深圳基金涨幅排名"),
                    new MenuNode("中小板涨幅排名"),
                    new MenuNode("创业板涨幅排名"),
                    new MenuNode("固定收益涨幅排名"),
                    new MenuNode("港股涨幅排名")
                }),
                new MenuNode("综合排名", new List<MenuNode>
                {
                    new MenuNode("综合排名"),
                    new MenuNode("上海A股综合排名"),
                    new MenuNode("深圳A股综合排名"),
                    new MenuNode("上海B股综合排名"),
                    new MenuNode("深圳B股综合排名"),
                    new MenuNode("上海债券综合排名"),
                    new MenuNode("深圳债券综合排名"),
                    new MenuNode("上海基金综合排名"),
                    new MenuNode("深圳基金综合排名"),
                    new MenuNode("中小板综合排名"),
                    new MenuNode("创业板综合排名"),
                    new MenuNode("港股综合排名")
                }),
                new MenuNode("沪深股票", new List<MenuNode>
                {
                    new MenuNode("沪深A股"),
                    new MenuNode("沪深B股"),
                    new MenuNode("中小板"),
                    new MenuNode("创业板"),
                    new MenuNode(new Separator()),
                    new MenuNode("上海A股"),
                    new MenuNode("上海B股"),
                    new MenuNode("深圳A股"),
                    new MenuNode("深圳B股")
                }),
                new MenuNode("股转系统（新三板）", new List<MenuNode>
                {
                    new MenuNode("所有股份转让"),
                    new MenuNode("两网及退市", new List<MenuNode>
                    {
                        new MenuNode("两网及退市A股"),
                        new MenuNode("两网及退市B股")
                    }),
                    new MenuNode("挂牌公司", new List<MenuNode>
                    {
                        new MenuNode("协议转让"),
                        new MenuNode("做市转让")
                    }),
                    new MenuNode("首日挂牌")
                }),
                new MenuNode(new Separator()),
                new MenuNode("陆港通", new List<MenuNode>
                {
                    new MenuNode("陆股通"),
                    new MenuNode("港股通")
                }),
                new MenuNode("沪伦通"),
                new MenuNode(new Separator()),
                new MenuNode("多股同列", new List<MenuNode>
                {
                    new MenuNode("2股"),
                    new MenuNode("4股"),
                    new MenuNode("6股"),
                    new MenuNode("9股"),
                    new MenuNode("16股")
                }),
                new MenuNode("分时K线同列", new List<MenuNode>
                {
                    new MenuNode("2股"),
                    new MenuNode("3股"),
                    new MenuNode("4股")
                }),
                new MenuNode("板块同列"),
                new MenuNode(new Separator()),
                new MenuNode("主力增仓", new List<MenuNode>
                {
                    new MenuNode("沪深A股"),
                    new MenuNode("上海A股"),
                    new MenuNode("深圳A股"),
                    new MenuNode("自选股"),
                    new MenuNode("全部板块"),
                    new MenuNode("行业板块"),
                    new MenuNode("概念板块"),
                    new MenuNode("地域板块")
                }),
                new MenuNode("资金流向", new List<MenuNode>
                {
                    new MenuNode("沪深A股"),
                    new MenuNode("上海A股"),
                    new MenuNode("深圳A股"),
                    new MenuNode("自选股"),
                    new MenuNode("全部板块"),
                    new MenuNode("行业板块"),
                    new MenuNode("概念板块"),
                    new MenuNode("地域板块")
                }),
                new MenuNode(new Separator()),
                new MenuNode("多窗看盘"),
                new MenuNode("主力大单"),
                new MenuNode("板块热点")
            });
        }

        /// <summary>
        /// 分析 covers chart views and per-stock details. Only 复权处理 opens a submenu. It has five
        /// labels, and separators on both sides of 除权 put that entry in a group of its own.
        /// </summary>
        MenuNode MakeAnalyzeNode()
        {
            // The top level has 14 labels in four separator groups of 4, 4, 2 and 4. The second
            // group holds 复权处理 between K线图 and 多周期图.
            return new MenuNode("分析", new List<MenuNode>
            {
                new MenuNode("分时图"),
                new MenuNode("超级盘口"),
                new MenuNode("成交明细"),
                new MenuNode("加量分布"),
                new MenuNode(new Separator()),
                new MenuNode("K线图"),
                new MenuNode("复权处理", new List<MenuNode>
                {
                    new MenuNode("向前复权"),
                    new MenuNode("向后复权"),
                    new MenuNode("高级复权"),
                    new MenuNode(new Separator()),
                    new MenuNode("除权"),
                    new MenuNode(new Separator()),
                    new MenuNode("成交量复权")
                }),
                new MenuNode("多周期图"),
                new MenuNode("历史成交"),
                new MenuNode(new Separator()),
                new MenuNode("个股全景"),
                new MenuNode("个股资料"),
                new MenuNode(new Separator()),
                new MenuNode("两股对比"),
                new MenuNode("大盘对照"),
                new MenuNode("历史回忆"),
                new MenuNode("未来预演")
            });
        }

        /// <summary>
        /// 扩展行情 has nine top-level entries, and each one is a submenu for one asset class or
        /// market: funds, bonds, futures, options, global indices, US, UK and Hong Kong stocks, and
        /// forex. There are no separators at this level.
        /// </summary>
        MenuNode MakeExtendQuoteNode()
        {
            // Only the 期货 submenu contains a separator. It divides 9 exchange and market entries
            // from 3 analysis tools.
            return new MenuNode("扩展行情", new List<MenuNode>
            {
                new MenuNode("基金", new List<MenuNode>
                {
                    new MenuNode("基金首页"),
                    new MenuNode("分类排行"),
                    new MenuNode("优选基金"),
                    new MenuNode("沪深封闭式基金"),
                    new MenuNode("上海封闭式基金"),
                    new MenuNode("深圳封闭式基金"),
                    new MenuNode("ETF基金"),
                    new MenuNode("LOF基金"),
                    new MenuNode("T+0基金"),
                    new MenuNode("分级基金")
                }),
                new MenuNode("债券", new List<MenuNode>
                {
                    new MenuNode("沪深债券"),
                    new MenuNode("上证债券"),
                    new MenuNode("深证债券"),
                    new MenuNode("回购"),
                    new MenuNode("国债"),
                    new MenuNode("贴债"),
                    new MenuNode("地方债"),
                    new MenuNode("企业债"),
                    new MenuNode("可转债"),
                    new MenuNode("小公募债")
                }),
                new MenuNode("期货", new List<MenuNode>
                {
                    new MenuNode("期货综合屏"),
                    new MenuNode("自选期货"),
                    new MenuNode("中金所"),
                    new MenuNode("上金所"),
                    new MenuNode("上期所"),
                    new MenuNode("大商所"),
                    new MenuNode("郑商所"),
                    new MenuNode("商品期权"),
                    new MenuNode("境外交易所"),
                    new MenuNode(new Separator()),
                    new MenuNode("股期全面分析系统"),
                    new MenuNode("合约全景"),
                    new MenuNode("相关性分析")
                }),
                new MenuNode("期权", new List<MenuNode>
                {
                    new MenuNode("期权T型报价"),
                    new MenuNode("交易策略"),
                    new MenuNode("风险分析"),
                    new MenuNode("上海个股期权")
                }),
                new MenuNode("全球", new List<MenuNode>
                {
                    new MenuNode("全球重要指数"),
                    new MenuNode("全球指数报价"),
                    new MenuNode("欧美指数"),
                    new MenuNode("亚太指数")
                }),
                new MenuNode("美股", new List<MenuNode>
                {
                    new MenuNode("美股首页"),
                    new MenuNode("所有美股"),
                    new MenuNode("标普成分股"),
                    new MenuNode("道指成分股"),
                    new MenuNode("纳指成分股"),
                    new MenuNode("中概股"),
                    new MenuNode("美股行业")
                }),
                new MenuNode("英股", new List<MenuNode>
                {
                    new MenuNode("知名英股"),
                    new MenuNode("所有英股"),
                }),
                new MenuNode("港股", new List<MenuNode>
                {
                    new MenuNode("AH股列表"),
                    new MenuNode("恒指成分股"),
                    new MenuNode("红筹股"),
                    new MenuNode("国企H股"),
                    new MenuNode("所有港股"),
                    new MenuNode("港股指数"),
                    new MenuNode("港股主力大单")
                }),
                new MenuNode("外汇", new List<MenuNode>
                {
                    new MenuNode("基本汇率"),
                    new MenuNode("交叉汇率"),
                    new MenuNode("反向汇率")
                })
            });
        }

        /// <summary>
        /// LEVEL-2 is flat and has no submenus. Its 23 labels sit in five groups of 4, 5, 10, 2 and
        /// 2, divided by four separators: index BBD views, stock-picking tools, main-force and
        /// decision tools, tracking, and help.
        /// </summary>
        MenuNode MakeLevel2Node()
        {
            return new MenuNode("LEVEL-2", new List<MenuNode>
            {
                new MenuNode("上证大盘BBD"),
                new MenuNode("深证大盘BBD"),
                new MenuNode("沪深300BBD"),
                new MenuNode("板块BBD"),
                new MenuNode(new Separator()),
                new MenuNode("特色指标选股"),
                new MenuNode("主力探测雷达"),
                new MenuNode("BBD选股"),
                new MenuNode("主力选股平台"),
                new MenuNode("一键选股"),
                new MenuNode(new Separator()),
                new MenuNode("大单棱镜"),
                new MenuNode("个股智能决策"),
                new MenuNode("分时资金复盘"),
                new MenuNode("异动决策引擎"),
                new MenuNode("短线极速决策"),
                new MenuNode("主力当日动向"),
                new MenuNode("主力多日动向"),
                new MenuNode("操盘热点"),
                new MenuNode("DDE全景图"),
                new MenuNode("深度融资融券"),
                new MenuNode(new Separator()),
                new MenuNode("盘口跟踪"),
                new MenuNode("资金分析"),
                new MenuNode(new Separator()),
                new MenuNode("LEVEL-2答疑"),
                new MenuNode("每日一招")
            });
        }

        /// <summary>
        /// 委托交易 holds five flat entries and no separators. Its first child repeats the parent label
        /// 委托交易, so the same text names both the menu and its first item.
        /// </summary>
        MenuNode MakeTradeAgentNode()
        {
            return new MenuNode("委托交易", new List<MenuNode>
            {
                new MenuNode("委托交易"),
                new MenuNode("委托管理"),
                new MenuNode("模拟炒股"),
                new MenuNode("期货下单"),
                new MenuNode("基金申购")
            });
        }

        /// <summary>
        /// 智能 holds 12 flat labels in three separator groups of 4, 5 and 3: alerts and monitoring,
        /// stock picking, then trading-system and option tools.
        /// </summary>
        MenuNode MakeAINode()
        {
            return new MenuNode("智能", new List<MenuNode>
            {
                new MenuNode("股票预警"),
                new MenuNode("鹰眼盯盘"),
                new MenuNode("短线精灵"),
                new MenuNode("小窗盯盘"),
                new MenuNode(new Separator()),
                new MenuNode("股票池"),
                new MenuNode("问财选股"),
                new MenuNode("形态选股"),
                new MenuNode("选股平台"),
                new MenuNode("选股结果"),
                new MenuNode(new Separator()),
                new MenuNode("优选交易系统"),
                new MenuNode("期权定价计算"),
                new MenuNode("期权筛选")
            });
        }

        /// <summary>
        /// 工具 mixes flat entries with three submenus: 数据下载及管理 with 4 entries, 风格设置 with 2, and
        /// 工具栏设置 with 4 labels and a separator before 定制工具栏.
        /// </summary>
        MenuNode MakeToolsNode()
        {
            // Three separators set 自选股板块设置 alone first, then the data submenu alone, then six
            // chart and display tools, and finally the settings group that ends with the two
            // settings submenus.
            return new MenuNode("工具", new List<MenuNode>
            {
                new MenuNode("自选股板块设置"),
                new MenuNode(new Separator()),
                new MenuNode("数据下载及管理", new List<MenuNode>
                {
                    new MenuNode("数据下载"),
                    new MenuNode("数据维护"),
                    new MenuNode("数据导入"),
                    new MenuNode("数据导出")
                }),
                new MenuNode(new Separator()),
                new MenuNode("公式管理"),
                new MenuNode("画线工具"),
                new MenuNode("区间统计"),
                new MenuNode("测量距离"),
                new MenuNode("大字报价"),
                new MenuNode("跑马灯"),
                new MenuNode(new Separator()),
                new MenuNode("系统设置"),
                new MenuNode("热键设置"),
                new MenuNode("风格设置", new List<MenuNode>
                {
                    new MenuNode("黑色风格"),
                    new MenuNode("白色风格")
                }),
                new MenuNode("工具栏设置", new List<MenuNode>
                {
                    new MenuNode("显示小图标"),
                    new MenuNode("自动隐藏"),
                    new MenuNode("隐藏工具栏"),
                    new MenuNode(new Separator()),
                    new MenuNode("定制工具栏")
                })
            });
        }

        /// <summary>
        /// 资讯 holds six flat entries, with no separators or submenus.
        /// </summary>
        MenuNode MakeInfoNode()
        {
            return new MenuNode("资讯", new List<MenuNode>
            {
                new MenuNode("资讯首页"),
                new MenuNode("收费资讯"),
                new MenuNode("自选股资讯"),
                new MenuNode("实时解盘"),
                new MenuNode("操盘总纲"),
                new MenuNode("更多资讯")
            });
        }

        /// <summary>
        /// 帮助 holds six labels in groups of 1, 2, 2 and 1, divided by three separators.
        /// </summary>
        MenuNode MakeHelpNode()
        {
            return new MenuNode("帮助", new List<MenuNode>
            {
                new MenuNode("学炒股"),
                new MenuNode(new Separator()),
                new MenuNode("软件疑问"),
                new MenuNode("委托疑问"),
                new MenuNode(new Separator()),
                new MenuNode("在线服务"),
                new MenuNode("Level-2行情"),
                new MenuNode(new Separator()),
                new MenuNode("我的同花顺")
            });
        }
    }
}
