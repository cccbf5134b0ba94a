/*
 * Keeps per-account watch-assist settings in three JSON files under the application's users
 * folder: a check-box tree of monitored ranges and alert types, a set of alert parameters, and a
 * list of integer block ids. A lazily built, lock-guarded singleton rebuilds its file paths
 * whenever the signed-in account changes. It also writes default files for anything missing and
 * merges the stored tree into the current default tree, so new default nodes appear while stored
 * check states survive. Most reads go straight to disk on each call. Tree edits from
 * SaveCheckValue go to the in-memory _rootModel, which CheckFile loads and SaveFile writes back.
 * Read failures are logged and rebuild all three files from defaults.
 */
using FutureWatchAssistKey = Weldalio.CompositeControl.WatchAssist.WatchAssistKey;
using NewProtocol = Weldalio.Sdk.NewProtocol;
using Weldalio.Util;
using Weldalio.Widgets.FuturesWatchAssist;
using Weldalio.Widgets.FuturesWatchAssist.FuturesWatchAssistParameterModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Jalsavan.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Callers reach the manager through Instance. The file paths are static, so every caller works
    /// on the files of the account that was current at the last rebuild.
    /// </summary>
    public class FuturesWatchAssistManager
    {
        /// <summary>
        /// Parameterless notification: subscribers get no data and must read the settings they need
        /// themselves.
        /// </summary>
        public delegate void ChangeFuturesWatchAssistSettingDelegate();

        /// <summary>
        /// Guards creation and account switching in Instance; being static, one lock covers every
        /// caller.
        /// </summary>
        private static readonly object _lockHelper = new object();

        /// <summary>
        /// The same object is reused across account switches; only the static paths and the cached
        /// tree change.
        /// </summary>
        private static FuturesWatchAssistManager       _instance;
        /// <summary>
        /// In-memory copy of the check-box tree, null until CheckFile runs. SaveCheckValue edits it
        /// and SaveFile persists it.
        /// </summary>
        private        CheckBoxItemModel               _rootModel;
        /// <summary>
        /// Path of the check-box tree file. This path, the next two and directory are all rebuilt
        /// from the account in Instance.
        /// </summary>
        private static string                          _setFilePath          = string.Empty;
        private static string                          _setSpyParameterPath  = string.Empty;
        private static string                          _setSelfBlock         = string.Empty;
        /// <summary>
        /// Folder holding the three files; CreateNewFileIfNotExist creates it before writing any
        /// defaults.
        /// </summary>
        private static string                          directory             = string.Empty;
        /// <summary>
        /// Account whose paths are in use, compared with the token's account on every Instance
        /// access.
        /// </summary>
        private static string                          _account;
        /// <summary>
        /// Raised only through InvokeChangeFuturesWatchAssistSettingEvent. No method in this class
        /// calls that, so saving settings here does not by itself notify subscribers.
        /// </summary>
        public event ChangeFuturesWatchAssistSettingDelegate ChangeFuturesWatchAssistSettingEvent;

        public static FuturesWatchAssistManager Instance
        {
            get
            {
                // With no token the account is null, and the checks below then keep the existing
                // instance and paths instead of forcing a rebuild.
                string currentAccount = NewProtocol.CurrentToken?.Info.Account;
                // This outer test skips the lock on the common path where the instance exists and
                // the account is unchanged. The same test is repeated inside the lock because
                // another thread may have finished the rebuild while this one waited.
                if (_instance == null || (currentAccount != null && currentAccount != _account))
                {
                    lock (_lockHelper)
                    {
                        if (_instance == null || (currentAccount != null && currentAccount != _account))
                        {
                            // On first use the instance is set up fully (paths, default files,
                            // merge with defaults) before it is published to _instance, so another
                            // thread passing the outer null check never sees a half-initialised
                            // manager. On an account switch the paths of the published instance
                            // are rewritten in place.
                            var instance = _instance ?? new FuturesWatchAssistManager();
                            // All paths are built from the account of the current token and are
                            // rebuilt on the same instance when another account signs in.
                            string account = NewProtocol.CurrentToken.Info.Account;
                            // Example: account "a1" gives BaseDirectory followed by
                            // users\a1\watch_assist\FutureWatchAssistSet.json. The parameter and
                            // block files sit in the same folder.
                            _setFilePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + "\\watch_assist\\FutureWatchAssistSet.json";
                            _setSpyParameterPath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + "\\watch_assist\\FutureWatchAssistSpyParameter.json";
                            _setSelfBlock = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + "\\watch_assist\\FutureWatchAssistSelfBlock.json";
                            directory = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + "\\watch_assist";
                            // Order matters here: the files must exist before CheckIfAddNewNode
                            // reads the tree, and the merge rewrites the tree file before
                            // CheckFile reloads it.
                            instance.CreateNewFileIfNotExist();
                            instance.CheckIfAddNewNode();
                            // _rootModel is non-null only if CheckFile ran earlier, so the reload
                            // happens on an account switch of a used instance. A fresh instance
                            // keeps a null tree until a caller invokes CheckFile.
                            if (instance._rootModel != null)
                            {
                                instance.CheckFile();
                            }
                            // Recording the account makes later accesses with the same account
                            // skip the whole rebuild.
                            _account = account;
                            _instance = instance;
                        }
                    }
                }
                return _instance;
            }
        }

        public void InvokeChangeFuturesWatchAssistSettingEvent()
        {
            // The null-conditional makes raising the event with no subscribers a no-op.
            ChangeFuturesWatchAssistSettingEvent?.Invoke();
        }

        /// <summary>
        /// 保存自定义板块值
        /// </summary>
        public void SaveBlockValue(List<int> blockList)
        {
            // Ensures the folder exists before writing. The list is stored as given, in the same
            // order and with any duplicates.
            CreateNewFileIfNotExist();
            JsonHelper.SaveJsonFile(blockList, _setSelfBlock);
        }

        /// <summary>
        /// 获取当前用户的选定板块值
        /// </summary>
        public List<int> GetBlockValue()
        {
            CreateNewFileIfNotExist();
            // The read's error output is discarded. CreateNewFileIfNotExist seeds a missing file
            // with an empty list, so a first call yields an empty list.
            return JsonHelper.ReadJsonFileData<List<int>>(_setSelfBlock, out var _);
        }

        public void RemoveBlockValue(int id)
        {
            // This is a read-modify-write on the file. List.Remove drops only the first
            // occurrence, so a duplicated id leaves its other copies. Nothing is written when the
            // id is absent.
            var list = GetBlockValue();
            if (list.Contains(id))
            {
                list.Remove(id);
                SaveBlockValue(list);
            }
        }

        /// <summary>
        /// 重建新的决策配置文件
        /// </summary>
        public void RebuildNewConfigurationFile()
        {
            // All three deletes share one try, so a failure on one file logs and skips the deletes
            // after it. CreateNewFileIfNotExist then writes defaults only for files that are
            // actually gone.
            try
            {
                if (File.Exists(_setFilePath))
                {
                    File.Delete(_setFilePath);
                }

                if (File.Exists(_setSpyParameterPath))
                {
                    File.Delete(_setSpyParameterPath);
                }

                if (File.Exists(_setSelfBlock))
                {
                    File.Delete(_setSelfBlock);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistRebuildNewConfigurationFileError:" + ex.Message);
            }

            // Recreates every deleted file, so after a rebuild the tree, the parameters and the
            // block list all return to their defaults.
            CreateNewFileIfNotExist();
        }

        /// <summary>
        /// 获取所有复选框的CheckBox String id=>Value
        /// </summary>
        public Dictionary<string, CheckBoxItemModel> GetAllCheckValue()
        {
            CreateNewFileIfNotExist();
            // Declared outside the try so the catch can return it. After a failure it holds only
            // the nodes added before the exception, possibly none.
            var dicCheckConfig = new Dictionary<string, CheckBoxItemModel> { };
            try
            {
                var rootNode = JsonHelper.ReadJsonFileData<CheckBoxItemModel>(_setFilePath, out var _);
                // Flattens the whole tree, root included, into a lookup keyed by node name.
                GetChildrenNode(rootNode, ref dicCheckConfig);
                return dicCheckConfig;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistGetAllCheckValueError:" + e.Message);
                // Any read or traversal error discards all three files, not just the tree, so
                // parameters and block ids are reset as well.
                RebuildNewConfigurationFile();
                return dicCheckConfig;
            }
        }

        /// <summary>
        /// 遍历节点树, 加入字典, key = CheckBox.name
        /// </summary>
        public void GetChildrenNode(CheckBoxItemModel nodeModel, ref Dictionary<string, CheckBoxItemModel> dicNodes)
        {
            // A null node, or one with no name, is skipped together with its entire subtree.
            if (nodeModel != null && string.IsNullOrEmpty(nodeModel.Name) == false)
            {
                // Uses indexer assignment rather than Add, so a repeated name replaces the earlier
                // entry instead of throwing. Example: if two nodes are named X, the one visited
                // later in the depth-first walk stays.
                dicNodes[nodeModel.Name] = nodeModel;
                if (nodeModel.Children != null)
                {
                    foreach (var item in nodeModel.Children)
                    {
                        // Depth-first, parent before children, following list order.
                        GetChildrenNode(item, ref dicNodes);
                    }
                }
            }
        }

        /// <summary>
        /// 获取监控参数数值
        /// </summary>
        public FuturesWatchAssistAllParameterModel GetAllParameterValue()
        {
            CreateNewFileIfNotExist();
            try
            {
                var model = JsonHelper.ReadJsonFileData<FuturesWatchAssistAllParameterModel>(_setSpyParameterPath, out var _);
                // Normalises the radio pairs before returning, but the corrected values are not
                // written back. The file keeps its stored state until SaveAllParameterValue runs.
                CheckNecessaryCondition(model);
                return model;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistGetAllCheckValueError:" + e.Message);
                // The returned object is a plain new model, not the seeded defaults that
                // CreateNewFileIfNotExist writes, so values such as HandVolumn 10 are not in it.
                // The next call reads the rebuilt file instead.
                RebuildNewConfigurationFile();
                return new FuturesWatchAssistAllParameterModel();
            }
        }

        public void SaveAllParameterValue(FuturesWatchAssistAllParameterModel model)
        {
            CreateNewFileIfNotExist();

            // Mutates the caller's model in place before writing, so the caller sees the same
            // corrections.
            CheckNecessaryCondition(model);
            JsonHelper.SaveJsonFile(model, _setSpyParameterPath);
        }

        /// <summary>
        /// 校验某些必要条件的默认值
        /// <remarks>当本该只有一个选项的设置都没有选中时, 自动选中一个默认条件, 避免筛选结果为空</remarks>
        /// </summary>
        public void CheckNecessaryCondition(FuturesWatchAssistAllParameterModel model)
        {
            // One try covers all four checks. If a sub-model is null, the exception is logged and
            // the checks after it are skipped, while the ones before it stay applied.
            try
            {
                //买入大单量
                if (!model.FuturesWatchAssistBigBuyModel.MultipleRadio && !model.FuturesWatchAssistBigBuyModel.HandRadio)
                {
                    // Each pair acts as a two-option choice, and only the both-off case is
                    // corrected, always toward HandRadio; both on is left as is. Example:
                    // MultipleRadio false with HandRadio false becomes HandRadio true.
                    model.FuturesWatchAssistBigBuyModel.HandRadio = true;
                }

                //卖方大单量
                if (!model.FuturesWatchAssistBigSellModel.MultipleRadio && !model.FuturesWatchAssistBigSellModel.HandRadio)
                {
                    model.FuturesWatchAssistBigSellModel.HandRadio = true;
                }

                //封露量剧减
                if (model.FuturesWatchAssistTopRiseVolumeSlumpModel.HandRadio==false && model.FuturesWatchAssistTopRiseVolumeSlumpModel.PercentRadio==false)
                {
                    // The same rule applies to the hand/percent pairs. The seeded defaults select
                    // PercentRadio, but the fallback here is HandRadio.
                    model.FuturesWatchAssistTopRiseVolumeSlumpModel.HandRadio = true;
                }
                //封单量剧减
                if (model.FuturesWatchAssistTopFallVolumeSlumpModel.HandRadio == false && model.FuturesWatchAssistTopFallVolumeSlumpModel.PercentRadio == false)
                {
                    model.FuturesWatchAssistTopFallVolumeSlumpModel.HandRadio = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistManager.CheckNecessaryCondition ErrorMessage:" + ex.Message);
            }
        }

        /// <summary>
        /// 根据CheckBox name获取对应节点
        /// </summary>
        public CheckBoxItemModel GetTargetNode(string nodeName)
        {
            CreateNewFileIfNotExist();
            // Reads the file, not _rootModel, so edits made through SaveCheckValue and not yet
            // saved are not visible here.
            var rootNode = JsonHelper.ReadJsonFileData<CheckBoxItemModel>(_setFilePath, out var _);
            if (rootNode != null && string.IsNullOrEmpty(rootNode.Name) == false)
            {
                if (rootNode.Name.Equals(nodeName))
                {
                    return rootNode;
                }

                // Searches only the root and its direct children, so the name of a deeper node,
                // such as an exchange under the domestic futures group, returns null.
                // String.Equals compares ordinally and case-sensitively.
                foreach (var item in rootNode.Children)
                {
                    if (item.Name.Equals(nodeName))
                    {
                        return item;
                    }
                }
            }

            // Also returned when the file does not yield a root with a name.
            return null;
        }

        /// <summary>
        /// 检测
        /// </summary>
        public void CheckFile()
        {
            CreateNewFileIfNotExist();
            // Replaces the cached tree with the file contents, dropping any unsaved SaveCheckValue
            // edits.
            _rootModel = JsonHelper.ReadJsonFileData<CheckBoxItemModel>(_setFilePath, out var _);
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void SaveFile()
        {
            // Persists whatever _rootModel holds, which is null on a manager where CheckFile has
            // not run.
            JsonHelper.SaveJsonFile(_rootModel, _setFilePath);
        }

        public void SaveCheckValue(CheckBoxItemModel headNode, ObservableCollection<CheckBoxItemModel> childNodes)
        {
            // Both branches change memory only; SaveFile must follow for the edit to reach disk.
            if (_rootModel != null && headNode != null)
            {
                // headNode is matched by name against the root first, then against the root's
                // direct children. Deeper nodes cannot be targeted.
                if (_rootModel.Name.Equals(headNode.Name))
                {
                    _rootModel.IsChecked = headNode.IsChecked;
                    if (childNodes != null)
                    {
                        // ToList builds a new list, but its elements are the same objects as in
                        // childNodes, so later changes to those items also show in the cached
                        // tree.
                        _rootModel.Children = childNodes.ToList();
                    }
                }
                else if (_rootModel.Children != null)
                {
                    for (int i = 0; i < _rootModel.Children.Count; i++)
                    {
                        var item = _rootModel.Children[i];
                        if (item != null && item.Name.Equals(headNode.Name))
                        {
                            item.IsChecked = headNode.IsChecked;
                            if (childNodes != null)
                            {
                                item.Children = childNodes.ToList();
                                // The break sits inside the childNodes check. With childNodes it
                                // stops at the first match; with null childNodes the loop
                                // continues and updates every direct child with that name.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each file is checked and seeded on its own, so deleting one file recreates only that
        /// one. Errors are logged and swallowed, and callers then read whatever files exist.
        /// </summary>
        private void CreateNewFileIfNotExist()
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                if (!File.Exists(_setFilePath))
                {
                    // Uses the same default tree that CheckIfAddNewNode merges stored states onto.
                    var defaultModel = CreateDefaultCheckBoxModel();
                    JsonHelper.SaveJsonFile(defaultModel, _setFilePath);
                }
                if (!File.Exists(_setSpyParameterPath))
                {
                    // These values seed new or rebuilt files only. An existing parameter file is
                    // never merged with them, so changing a default here leaves existing users'
                    // files unchanged.
                    var defaultSpyParameter = new FuturesWatchAssistAllParameterModel();
                    //大单买入
                    defaultSpyParameter.FuturesWatchAssistBigBuyModel.HandVolumn = 10;
                    defaultSpyParameter.FuturesWatchAssistBigBuyModel.MultipleVolumn = 5;
                    // Big-order alerts start in the multiple mode, with both thresholds filled so
                    // switching the radio already has a value.
                    defaultSpyParameter.FuturesWatchAssistBigBuyModel.MultipleRadio = true;
                    //大单卖出
                    defaultSpyParameter.FuturesWatchAssistBigSellModel.HandVolumn = 10;
                    defaultSpyParameter.FuturesWatchAssistBigSellModel.MultipleVolumn = 5;
                    defaultSpyParameter.FuturesWatchAssistBigSellModel.MultipleRadio = true;
                    //区间放量涨
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeRiseModel.HandAverageVolumn = 6;
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeRiseModel.ChangePercent = 1;
                    //区间放量跌
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeFallModel.HandAverageVolumn = 6;
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeFallModel.ChangePercent = 1;
                    //区间放量平
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeBalanceModel.HandAverageVolumn = 6;
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeBalanceModel.LeftChangeValue = -0.01;
                    defaultSpyParameter.FuturesWatchAssistRangeVolumeBalanceModel.RightChangeValue = 0.01;
                    //急速拉升
                    defaultSpyParameter.FuturesWatchAssistRiseQuicklyModel.LeftChangeValue = 0.01;
                    // The right bound is set one above the model's own RightLimit; the falling
                    // model below uses the same rule.
                    defaultSpyParameter.FuturesWatchAssistRiseQuicklyModel.RightChangeValue = defaultSpyParameter.FuturesWatchAssistRiseQuicklyModel.RightLimit + 1;
                    //急速打压
                    defaultSpyParameter.FuturesWatchAssistFallQuicklyModel.LeftChangeValue = 0.01;
                    defaultSpyParameter.FuturesWatchAssistFallQuicklyModel.RightChangeValue = defaultSpyParameter.FuturesWatchAssistFallQuicklyModel.RightLimit + 1;
                    //封露量剧减
                    defaultSpyParameter.FuturesWatchAssistTopRiseVolumeSlumpModel.PercentRadio = true;
                    // Slump alerts start in percent mode, again with both the hand and the percent
                    // thresholds filled.
                    defaultSpyParameter.FuturesWatchAssistTopRiseVolumeSlumpModel.RestingOrderHandDecrease = 100;
                    defaultSpyParameter.FuturesWatchAssistTopRiseVolumeSlumpModel.RestingOrderPercentDecrease = 30;
                    //封单量剧减
                    defaultSpyParameter.FuturesWatchAssistTopFallVolumeSlumpModel.PercentRadio = true;
                    defaultSpyParameter.FuturesWatchAssistTopFallVolumeSlumpModel.RestingOrderHandDecrease = 100;
                    defaultSpyParameter.FuturesWatchAssistTopFallVolumeSlumpModel.RestingOrderPercentDecrease = 30;
                    //涨幅超过
                    defaultSpyParameter.FuturesWatchAssistRiseThanModel.ChangePercent = 10;
                    //跌幅超过
                    defaultSpyParameter.FuturesWatchAssistFallThanModel.ChangePercent = 10;
                    //急速上涨
                    defaultSpyParameter.FuturesWatchAssistFastRiseModel.ChangePercent = 10;
                    //急速下跌
                    defaultSpyParameter.FuturesWatchAssistFastFallModel.ChangePercent = 10;
                    JsonHelper.SaveJsonFile(defaultSpyParameter, _setSpyParameterPath);
                }
                if (!File.Exists(_setSelfBlock))
                {
                    // The empty list has no elements, so its string element type does not carry
                    // into the content that GetBlockValue reads as integers.
                    JsonHelper.SaveJsonFile(new List<string> { }, _setSelfBlock);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("FutureWatchAssistManager.CreateNewFileIfNotExist ERROR:" + e.Message);
            }
        }

        /// <summary>
        /// 检测是否新增了节点, 通过对比读取的值和创建的新值
        /// </summary>
        private void CheckIfAddNewNode()
        {
            try
            {
                // The fresh default tree is the merge target and stored check states are copied
                // onto it. The saved result therefore has exactly the default structure and
                // labels: stored nodes whose names no longer appear are dropped, and newly added
                // default nodes keep their default state.
                var defaultRootModel = CreateDefaultCheckBoxModel();

                //读取配置
                var rootModel = JsonHelper.ReadJsonFileData<CheckBoxItemModel>(_setFilePath, out var _);

                //替换根节点IsChecked的状态
                if (defaultRootModel.Name.Equals(rootModel.Name))
                {
                    // The root's state is copied only when the stored root has the same name.
                    defaultRootModel.IsChecked = rootModel.IsChecked;
                }

                // Every default child is compared with every stored child, so if a stored name
                // repeats, the last matching stored node's state wins.
                foreach (var defaultChild in defaultRootModel.Children) //遍历默认数据
                {
                    foreach (var localChild in rootModel.Children) //遍历本地数据
                    {
                        if (defaultChild.Name.Equals(localChild.Name)) //判断是否遍历到同一预警类型
                        {
                            defaultChild.IsChecked = localChild.IsChecked;

                            //判断是否还有子节点
                            if (defaultChild.Children != null && localChild.Children != null)
                            {
                                // Reached only when both sides of a matched pair carry child
                                // lists.
                                ReplaceDefaultChecked(localChild.Children, defaultChild.Children);
                            }
                        }
                    }
                }

                // Rewrites the tree file on every call, even when nothing changed. Any exception,
                // such as an unreadable file, is logged and leaves the file as it was.
                JsonHelper.SaveJsonFile(defaultRootModel, _setFilePath);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"FuturesWatchAssistManager.CheckIfAddNewNode Error:{ex}");
            }
        }

        /// <summary>
        /// 替换默认设置
        /// </summary>
        private void ReplaceDefaultChecked(List<CheckBoxItemModel> localModel, List<CheckBoxItemModel> defaultModel)
        {
            // For each stored/default pair, the state is copied on a name match. The recursion
            // test below is not tied to that match and runs for any pair where both nodes have
            // children.
            foreach (var local in localModel)
            {
                foreach (var item in defaultModel)
                {
                    if (local.Name.Equals(item.Name))
                    {
                        item.IsChecked = local.IsChecked;
                    }

                    if (item.Children != null && local.Children != null)
                    {
                        ReplaceDefaultChecked(local.Children, item.Children);
                    }
                }
            }
        }

        #region 默认数据

        /// <summary>
        /// Builds a new tree on every call, so callers may mutate the result. Node names are the
        /// keys used by the merge, the flattening and the lookup. Renaming one leaves its stored
        /// state unrecognised, so it resets to the default on the next merge.
        /// </summary>
        private CheckBoxItemModel CreateDefaultCheckBoxModel()
        {
            // The domestic group's name is a literal rather than a key value, and its IsChecked
            // starts as null rather than true or false. Of its 21 exchange and sector children,
            // only FutureMain starts checked.
            var homeFuture = new CheckBoxItemModel
            {
                Name = "HomeFutureAndIndex",
                IsChecked = null,
                Content = "国内期货合约与指数",
                Children = new List<CheckBoxItemModel>
                {
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.FutureMain.ToString(), IsChecked = true,  Content = "期货主力", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.FutureNight.ToString(), IsChecked = false,  Content = "期货夜盘", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.CFFE.ToString(), IsChecked = false,  Content = "中金所", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.SHFE.ToString(), IsChecked = false,  Content = "上期所", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.DCEX.ToString(), IsChecked = false,  Content = "大商所", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.ZCEX.ToString(), IsChecked = false,  Content = "郑商所", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.UCFS.ToString(), IsChecked = false,  Content = "上能源", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.GZFE.ToString(), IsChecked = false,  Content = "广期所", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.UIFI.ToString(), IsChecked = false,  Content = "期货指数", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.YY.ToString(), IsChecked = false,  Content = "能源", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.HG.ToString(), IsChecked = false,  Content = "化工", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.JC.ToString(), IsChecked = false,  Content = "建材", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.GT.ToString(), IsChecked = false,  Content = "钢铁", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.HSCY.ToString(), IsChecked = false,  Content = "黑色产业", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.YSJS.ToString(), IsChecked = false,  Content = "有色金属", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.MT.ToString(), IsChecked = false,  Content = "煤炭", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.GJS.ToString(), IsChecked = false,  Content = "贵金属", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.YZYL.ToString(), IsChecked = false,  Content = "油脂油料", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.GWSL.ToString(), IsChecked = false,  Content = "谷物饲料", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.NFRS.ToString(), IsChecked = false,  Content = "农副", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.JRBK.ToString(), IsChecked = false,  Content = "金融板块", Children = null }
                }
            };
            // The foreign group and all nine of its exchanges start unchecked.
            var foreignFuture = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.ForeignFutureAndIndex.ToString(),
                IsChecked = false,
                Content = "外盘期货合约与指数",
                Children = new List<CheckBoxItemModel>
                {
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.NYMEX.ToString(), IsChecked = false,  Content = "纽约NYMEX", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.NYCOMEX.ToString(), IsChecked = false,  Content = "纽约COMEX", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.ZJGCBOT.ToString(), IsChecked = false,  Content = "芝加哥CBOT", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.NYICE.ToString(), IsChecked = false,  Content = "纽约ICE", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.LDICE.ToString(), IsChecked = false,  Content = "伦敦ICE", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.LDYS.ToString(), IsChecked = false,  Content = "伦敦有色", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.XGHKEX.ToString(), IsChecked = false,  Content = "香港HKEX", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.XJPSGX.ToString(), IsChecked = false,  Content = "新加坡SGX", Children = null },
                    new CheckBoxItemModel { Name = FutureWatchAssistKey.MLXYBMD.ToString(), IsChecked = false,  Content = "马来西亚BMD", Children = null },
                }
            };
            var otherSpyRange = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.OtherSpyRange.ToString(),
                IsChecked = false,
                Content = "其他监控范围",
                Children = new List<CheckBoxItemModel>
                {
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.WH.ToString(),IsChecked = false,Content = "外汇" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.SHHJ.ToString(),IsChecked = false,Content = "上海黄金" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.LDJ.ToString(),IsChecked = false,Content = "伦敦金" }
                }
            };
            // BigBuy is also the only node in the tree created with IsSelected set.
            var priceVolumeChange = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.TransactionChange.ToString(),
                IsChecked = true,
                Content = "成交异动",
                Children = new List<CheckBoxItemModel>
                {
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.BigBuy.ToString(),IsChecked = true,Content = "大单买入",IsSelected=true},
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.BigSell.ToString(),IsChecked = true,Content = "大单卖出" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.SingleSurge.ToString(),IsChecked = true,Content = "单笔冲涨" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.SingleSlump.ToString(),IsChecked = true,Content = "单笔冲跌" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.RangeVolumeRise.ToString(),IsChecked = true,Content = "区间放量涨" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.RangeVolumeFall.ToString(),IsChecked = true,Content = "区间放量跌" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.RangeVolumeBalance.ToString(),IsChecked = true,Content = "区间放量平" }
                }
            };
            var priceTrend = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.TrendChange.ToString(),
                IsChecked = true,
                Content = "走势异动",
                Children = new List<CheckBoxItemModel>
                {
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.LockTopRise.ToString(),IsChecked = true,Content = "涨停封板" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.UnlockTopRise.ToString(),IsChecked = true,Content = "打开涨停" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.LockTopFall.ToString(),IsChecked = true,Content = "跌停封板" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.UnlockTopFall.ToString(),IsChecked = true,Content = "打开跌停" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.TopRiseVolumeSlump.ToString(),IsChecked = true,Content = "涨停大减" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.TopFallVolumeSlump.ToString(),IsChecked = true,Content = "跌停大减" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.RiseQuickly.ToString(),IsChecked = true,Content = "急速拉升" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.FallQuickly.ToString(),IsChecked = true,Content = "猛烈打压" }
                }
            };
            var otherSpyParameter = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.OtherSpyParameter.ToString(),
                IsChecked = true,
                Content = "其他监控参数",
                Children = new List<CheckBoxItemModel>
                {
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.RiseThan.ToString(),IsChecked = true,Content = "涨幅超过" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.FallThan.ToString(),IsChecked = true,Content = "跌幅超过" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.FastRise.ToString(),IsChecked = true,Content = "急速上涨" },
                    new CheckBoxItemModel{Name = FutureWatchAssistKey.FastFall.ToString(),IsChecked = true,Content = "急速下跌" }
                }
            };
            // The custom-block and self-select nodes have no children; the block ids are kept in
            // their own file instead of in the tree.
            var selfBlock = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.SelfBlock.ToString(),
                IsChecked = false,
                Content = "自定义板块",
                Children = null
            };
            var futureSelfConfig = new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.FutureSelfSetConfig.ToString(),
                IsChecked = false,
                Content = "期货通自选",
                Children = null
            };
            // The root holds the eight groups in this order. GetTargetNode can reach these groups
            // but not their children.
            return new CheckBoxItemModel
            {
                Name = FutureWatchAssistKey.Root.ToString(),
                IsChecked = false,
                Content = "根节点",
                Children = new List<CheckBoxItemModel>
                {
                    homeFuture,
                    foreignFuture,
                    otherSpyRange,
                    priceVolumeChange,
                    priceTrend,
                    otherSpyParameter,
                    selfBlock,
                    futureSelfConfig
                }
            };
        }

        #endregion
    }
}
