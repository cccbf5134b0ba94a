/*
 * Tracks which side-panel items a user has chosen and stores them in an XML config as one
 * comma-separated key list, read and written through the base class's GetValue and SetValue. The
 * Instance property builds the one shared manager, points it at users\LeftItemConfig.xml and notes
 * whether this looks like a first run before it calls CreateXml. GetSelectItemKeys gives the
 * stored keys, or writes a two-item default on a first run. The selected and unselected item lists
 * and the per-security visible keys are all built from that call. GetTabType and IsShowItem decide
 * which keys fit a given security. DragItemModel carries one item's ID, text and its selected and
 * removable flags with change notification.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Weldalio.Sdk
{
    public class LeftItemManager : XmlFileBase
    {
        private static readonly object _lock = new object();
        private static LeftItemManager _instance = null;
        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists. The
        /// inner test stops a thread that waited on the lock from building a second manager.
        /// </summary>
        public static LeftItemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LeftItemManager();
                            // Directory is the application base folder plus "users", and FilePath
                            // is LeftItemConfig.xml inside it.
                            _instance.Directory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");
                            _instance.FilePath = System.IO.Path.Combine(_instance.Directory, "LeftItemConfig.xml");

                            // This test has to run before CreateXml, while the folder or file may
                            // still be missing. It lets a first launch be told apart from a user
                            // who saved an empty selection.
                            if (!System.IO.Directory.Exists(_instance.Directory) || !System.IO.File.Exists(_instance.FilePath))//第一次打开
                            {
                                _instance.isDefault = true;
                            }
                            _instance.CreateXml();
                        }
                    }
                }
                return _instance;
            }
        }

        public Dictionary<string, string> TagNameDic = new Dictionary<string, string>()
        {
            [LeftItemType.LastList] = "沪深列表",
            [LeftItemType.Favorite] = "自选股",
            [LeftItemType.WatchAssist] = "盯盘助手",
            [LeftItemType.ExpressNews] = "快讯",
            [LeftItemType.VolumeStatistic] = "价量",
            [LeftItemType.Basis] = "基差",
            [LeftItemType.Community] = "社区",
        };

        //默认选中项
        public List<DragItemModel> DefaultSelectList = new List<DragItemModel>()
        {
            new DragItemModel(){DisplayName = "盯盘助手",ID = LeftItemType.WatchAssist},
            new DragItemModel(){DisplayName = "快讯",ID = LeftItemType.ExpressNews},
        };

        //默认待选中
        public List<DragItemModel> DefaultUnselectList = new List<DragItemModel>()
        {
            new DragItemModel(){DisplayName = "价量",ID = LeftItemType.VolumeStatistic},
            new DragItemModel(){DisplayName = "基差",ID = LeftItemType.Basis},
            new DragItemModel(){DisplayName = "社区",ID = LeftItemType.Community},
        };

        /// <summary>
        /// 素材盘侧边栏镶嵌的xml节点标识
        /// </summary>
        private const string ShowItemKeys = "ShowItemKeys";
        /// <summary>
        /// Set to true only by the first-run test in Instance, and cleared by SaveSelectItemKeys.
        /// </summary>
        private bool isDefault;

        private LeftItemManager()
        {

        }

        /// <summary>
        /// 保存选中的key
        /// </summary>
        /// <param name="showItemKeys"></param>
        public void SaveSelectItemKeys(List<string> showItemKeys)
        {
            // For example, ["WatchAssist","ExpressNews"] is stored as "WatchAssist,ExpressNews",
            // and an empty list is stored as "".
            var keysStr = string.Join(",", showItemKeys);
            this.SetValue(ShowItemKeys, keysStr);
            // Once this is cleared, an empty stored value reads back as an empty list and not as
            // the defaults.
            this.isDefault = false;//默认标识失效
        }

        /// <summary>
        /// 获取选中的keys
        /// </summary>
        /// <returns></returns>
        public List<string> GetSelectItemKeys()
        {
            var keys = GetValue(ShowItemKeys);
            List<string> res = new List<string>();
            // The defaults apply only when nothing is stored and the first-run flag is set. Saving
            // them writes the value and clears the flag, so later calls read what was stored.
            if (string.IsNullOrEmpty(keys) && isDefault)
            {
                res = new List<string>() {  LeftItemType.WatchAssist, LeftItemType.ExpressNews }; //默认值
                this.SaveSelectItemKeys(res);
            }
            else
            {
                // RemoveEmptyEntries turns "" into an empty list and "Basis,,Community" into two
                // keys.
                res = keys.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            return res;
        }

        /// <summary>
        /// 获取选中的item集合
        /// </summary>
        /// <returns></returns>
        public List<DragItemModel> GetSelectItemModels()
        {
            // Models follow the stored key order. The TagNameDic indexer throws
            // KeyNotFoundException for a stored key that is not in the dictionary.
            var keys = GetSelectItemKeys();
            List<DragItemModel> list = new List<DragItemModel>();
            foreach (var key in keys)
            {
                list.Add(new DragItemModel()
                {
                    DisplayName = TagNameDic[key],
                    ID = key
                });
            }
            return list;
        }

        /// <summary>
        /// 获取待选的items
        /// </summary>
        /// <returns></returns>
        public List<DragItemModel> GetUnselectItemModels()
        {
            // The unselected list is worked out, not stored: every dictionary entry except the two
            // fixed ones and the selected keys.
            var keys = GetSelectItemKeys();
            List<string> lastUnselectKeys = new List<string>();
            foreach (var item in TagNameDic)
            {
                // For example, with WatchAssist and ExpressNews selected, this leaves
                // VolumeStatistic, Basis and Community in dictionary order.
                if (item.Key == LeftItemType.LastList || item.Key == LeftItemType.Favorite || keys.Contains(item.Key))
                    continue;
                lastUnselectKeys.Add(item.Key);
            }

            List<DragItemModel> list = new List<DragItemModel>();
            foreach (var key in lastUnselectKeys)
            {
                list.Add(new DragItemModel()
                {
                    DisplayName = TagNameDic[key],
                    ID = key
                });
            }
            return list;
        }


        /// <summary>
        /// 获取显示的item
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public List<string> GetShowItemKeys(Core.Security security)
        {
            // GetSelectItemKeys builds a new list on each call, so removing entries here leaves
            // the stored value unchanged.
            var keys = GetSelectItemKeys();
            // The loop walks backwards so that removing keys[i] does not shift an entry that is
            // still to be checked.
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                if (!IsShowItem(keys[i], security))
                {
                    keys.Remove(keys[i]);
                    continue;
                }
            }
            return keys;
        }

        /// <summary>
        /// 根据品种类型判断某个item是否需要显示
        /// </summary>
        /// <param name="key"></param>
        /// <param name="security"></param>
        /// <returns></returns>
        private bool IsShowItem(string key, Core.Security security)
        {
            //都得显示
            if (key == LeftItemType.WatchAssist || key == LeftItemType.ExpressNews)
                return true;

            // VolumeStatistic and Community share one rule. A home-futures security gives
            // BasisAndVolumeAndCommunity, so all keys show. An option gives VolumeAndCommunity, so
            // Basis drops out. None leaves only WatchAssist and ExpressNews.
            if (key == LeftItemType.VolumeStatistic)
            {
                var type = GetTabType(security);
                if (type == LeftItemTabDisplayType.BasisAndVolumeAndCommunity || type == LeftItemTabDisplayType.VolumeAndCommunity)
                    return true;
            }

            if (key == LeftItemType.Community)
            {
                var type = GetTabType(security);
                if (type == LeftItemTabDisplayType.BasisAndVolumeAndCommunity || type == LeftItemTabDisplayType.VolumeAndCommunity)
                    return true;
            }

            if (key == LeftItemType.Basis)
            {
                var type = GetTabType(security);
                if (type == LeftItemTabDisplayType.BasisAndVolumeAndCommunity)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 根据品种类型转换显示种类
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public LeftItemTabDisplayType GetTabType(Core.Security security)
        {
            // The result starts as None, so a security that matches no branch shows none of the
            // security-specific tabs.
            LeftItemTabDisplayType tagType = LeftItemTabDisplayType.None;
            //指数不显示 sh888888链接
            if (security.Market == Weldalio.DataModel.Business.Markets.CommodityIndex
                || security.Market == Weldalio.DataModel.Business.Markets.ShangHaiGold || security.Code.ToString().Contains("8888"))
            {
                // The first branch takes precedence: a commodity index, a Shanghai gold market
                // security or a code containing "8888" gets None, even if a futures check below
                // would also match.
                tagType = LeftItemTabDisplayType.None;
            }
            else if (security.Market.IsNotHomeFutures() || security.Market.IsOption() || Jalsavan.Sdk.SecurityHelper.IsTreasuryFuture(security))//外盘期货，期权，国债期货 显示价量
            {
                // Foreign futures, options and treasury futures get volume and community, but not
                // basis.
                tagType = LeftItemTabDisplayType.VolumeAndCommunity;
            }
            else if (security.Market.IsHomeFutures())
            {
                // Only home futures that reach this point get all three tabs.
                tagType = LeftItemTabDisplayType.BasisAndVolumeAndCommunity;
            }
            return tagType;
        }
    }

    /// <summary>
    /// These constants are the keys in TagNameDic and the values stored in the XML list. None of
    /// them may contain a comma, because the stored list is split on ','.
    /// </summary>
    public class LeftItemType
    {
        /// <summary>
        /// 沪深列表 不可变更
        /// </summary>
        public const string LastList = "LastList";

        /// <summary>
        /// 自选 不可变更
        /// </summary>
        public const string Favorite = "Favorite";

        /// <summary>
        /// 盯盘助手
        /// </summary>
        public const string WatchAssist = "WatchAssist";

        /// <summary>
        /// 快讯
        /// </summary>
        public const string ExpressNews = "ExpressNews";

        /// <summary>
        /// 基差
        /// </summary>
        public const string Basis = "Basis";

        /// <summary>
        /// 社区
        /// </summary>
        public const string Community = "Community";

        /// <summary>
        /// 价量
        /// </summary>
        public const string VolumeStatistic = "VolumeStatistic";
    }

    /// <summary>
    /// A bindable item. Only IsSelected and IsSupportRemove go through the base class's
    /// OnPropertyChanged; ID, DisplayName and ExtraText are plain properties.
    /// </summary>
    public class DragItemModel : NotifyPropertyChanged
    {
        public string ID { get; set; }

        public string DisplayName { get; set; }

        public string ExtraText { get; set; }

        private bool _isSeleceted = false;
        public bool IsSelected
        {
            get { return _isSeleceted; }
            set { OnPropertyChanged(value, ref _isSeleceted); }
        }

        /// <summary>
        /// Defaults to true. Nothing in this manager sets it to false.
        /// </summary>
        private bool _isSupportRemove = true;
        public bool IsSupportRemove
        {
            get { return _isSupportRemove; }
            set { OnPropertyChanged(value, ref _isSupportRemove); }
        }

        public DragItemModel()
        {
        }
    }
}
