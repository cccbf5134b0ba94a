/*
 * Defines the notification data passed to and from the notify layer. It covers integer type ids, a
 * type's icon and name, groups of notifications with their latest time, event records, incoming
 * and UI event arguments, and action key strings. These are plain holders with no logic of their
 * own.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.DataModel;

namespace Weldalio.Context.Misc
{
    #region （上层 Billboard 的资源定义）
    public class NotificationTypes
    {
        /// <summary>
        /// Each id is a static read-only property returning a fixed number: -100 for IsRead, -1 for
        /// None and 0 through 9 for the rest, all distinct.
        /// </summary>
        public static int IsRead { get { return -100; } }
        #region （弃用 模块）
        public static int None { get { return -1; } }//已弃用
        /// <summary>
        /// 行情推送（冗余弃用代码）
        /// </summary>
        public static int WeldalioPush { get { return 0; } }
        /// <summary>
        /// 交易机会（T+0/追高买入/超跌买入/独家形态 冗余弃用代码）
        /// </summary>
        public static int TradeChance
        {
            get
            {
                return 1;
            }
        }
        #endregion
        /// <summary>
        /// 自选股信息（公告/利好/利空 冗余弃用代码）
        /// </summary>
        public static int SelfStockInfo { get { return 2; } }
        /// <summary>
        /// 走势预警 （冗余弃用代码）
        /// </summary>
        public static int MustRead
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// 华彩（冗余弃用代码）
        /// </summary>
        public static int HuaCode { get { return 4; } }
        /// <summary>
        /// 策略高参 （冗余弃用代码）
        /// </summary>
        public static int CeLueGC { get { return 5; } }
        public static int StockWarn { get { return 6; } }

        public static int RealtimeAnalysis { get { return 7; } }
        /// <summary>
        /// 期货行情推送
        /// </summary>
        public static int FutureInformationPush { get { return 8; } }
        /// <summary>
        /// 企业公告
        /// </summary>
        public static int FutureCompanyNotice { get { return 9; } }
    }

    /// <summary>
    /// Name starts empty and IconValue starts as a drawing resource key, so an item always has an
    /// icon key even if only IconType is set.
    /// </summary>
    public class NotificationTypeItem
    {
        /// <summary>
        /// A public field with no initializer, so it holds the enum's default value until assigned.
        /// </summary>
        public IconType IconType;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name = "";
        /// <summary>
        /// 图标值
        /// </summary>
        public string IconValue = "DrawingGroup.NotifyWeldalioPush";
    }

    /// <summary>
    /// 通知分组数据
    /// </summary>
    public class GroupNotifyData
    {
        //分组类型
        public int GropuType;
        //通知数据集合
        public List<INotifyData> DataList;
        //最近一条通知数据的时间
        public DateTime LastestTime;
    }

    #endregion

    #region （向过往 Billboard 铲资源）
    /// <summary>
    ///  通知记录行情的EventOld数据
    /// </summary>
    public class FunData
    {
        /// <summary>
        /// The constructor does nothing; the three string fields start empty through their
        /// initializers.
        /// </summary>
        public FunData()
        {

        }
        public string fun_name = string.Empty;
        public string fun_act = string.Empty;
        public string fun_data = string.Empty;
    }
    #endregion

    #region （来自上层 Notify 的消息定义）
    /// <summary>
    /// IsPopu marks whether the notification came as a push; data starts null.
    /// </summary>
    public class NotifyIncomeArgs
    {
        public INotifyData data;
        /// <summary>
        /// 是否为推送
        /// </summary>
        public bool IsPopu;
    }

    /// <summary>
    /// Both are public fields with no initializer: UiPath starts null and IsChecked false.
    /// </summary>
    public class NotifyUiArgs
    {
        public string UiPath;
        public bool IsChecked;
    }

    public sealed class NotifyActionKey
    {
        public const string Subscrip = "Subscrip";
        public const string PopuWindow = "popuWindow";
        public const string DefaultPushId = "none";
    }
    #endregion
}
