/*
 * Reads and writes the stored watch-assistant settings for a futures store and an option store.
 * Each store has a checkbox tree, a parameter model and a list of block ids. The futures and
 * option tree, parameter and block-list objects go through ConfigAccessor. Settings-page ranges
 * and assistant ranges map to the same store through IsFuturesStore and IsOptionStore. Missing or
 * unreadable trees and parameters are replaced by rebuilding that store's defaults. Building the
 * singleton first merges each stored tree's checked flags into a fresh default tree and writes the
 * result back. The tree is edited in memory in three steps: CheckFile caches both roots,
 * SaveCheckValue changes the cached copies, and SaveFile writes them back.
 */
using Weldalio.UI;
using Weldalio.CompositeControl.WatchAssistParameterModel;
using Weldalio.Interface;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.CompositeControl.WatchAssist
{
    public class WatchAssistManager
    {
        private static readonly object _lockHelper = new object();
        /// <summary>
        /// Assigned only after both stores are merged, so other threads never see a
        /// half-initialised manager.
        /// </summary>
        private static WatchAssistManager _instance;

        private FuturesCheckBoxItemModel _futuresRootModel;
        private OptionCheckBoxItemModel _optionRootModel;

        public static WatchAssistManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Checked again inside the lock so only one instance is ever built.
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            var instance = new WatchAssistManager();
                            // The merge runs for both stores before the instance is published. It
                            // keeps the user's checked flags, adds default nodes absent from the
                            // file, and drops stored nodes absent from the defaults.
                            instance.CheckIfAddNewNode(WatchRange.FuturesWatch);
                            instance.CheckIfAddNewNode(WatchRange.OptionWatch);
                            _instance = instance;
                        }
                    }
                }
                return _instance;
            }
        }

        public event Action ChangeFuturesWatchAssistSettingEvent;

        /// <summary>
        /// The settings pages pass their own range (Futures, Option) and the assistants the stored
        /// one (FuturesWatch, OptionWatch): both pick the same stored settings.
        /// </summary>
        private static bool IsFuturesStore(WatchRange watchRange) => watchRange == WatchRange.FuturesWatch || watchRange == WatchRange.Futures;

        /// <summary>
        /// Any range other than the four named in these two helpers is neither a futures store nor
        /// an option store.
        /// </summary>
        private static bool IsOptionStore(WatchRange watchRange) => watchRange == WatchRange.OptionWatch || watchRange == WatchRange.Option;

        /// <summary>
        /// Only the option ranges read the option tree. Every other range, including one that is
        /// neither, reads the futures tree.
        /// </summary>
        private static CheckBoxItemModel GetStoredTree(WatchRange watchRange) => IsOptionStore(watchRange) ? (CheckBoxItemModel)ConfigAccessor.Get<OptionCheckBoxItemModel>() : ConfigAccessor.Get<FuturesCheckBoxItemModel>();

        /// <summary>
        /// 添加成功后的回调函数
        /// </summary>
        public void InvokeChangeFuturesWatchAssistSettingEvent()
        {
            this.ChangeFuturesWatchAssistSettingEvent?.Invoke();
        }

        /// <summary>
        /// 保存自选股板块信息
        /// </summary>
        public void SaveBlockValue(List<int> blockList, WatchRange watchRange)
        {
            WatchAssistSelfBlockModel blockModel = new WatchAssistSelfBlockModel { BlockIds = blockList };
            // Any range that is not a futures range is saved under the option key.
            ConfigAccessor.Set(blockModel, IsFuturesStore(watchRange) ? "FutureWatchAssistSelfBlock" : "OptionWatchAssistSelfBlock");
        }

        /// <summary>
        /// 获取自选股板块信息
        /// </summary>
        public List<int> GetBlockValue(WatchRange watchRange)
        {
            var blockModel = ConfigAccessor.Get<WatchAssistSelfBlockModel>(IsFuturesStore(watchRange) ? "FutureWatchAssistSelfBlock" : "OptionWatchAssistSelfBlock");
            // A missing stored model, or one with null BlockIds, gives a new empty list rather
            // than null.
            return blockModel?.BlockIds ?? new List<int>();
        }

        /// <summary>
        /// 移除以后同步删除设置中的值
        /// </summary>
        public void RemoveBlockValue(int id, WatchRange watchRange)
        {
            List<int> blockList = GetBlockValue(watchRange);
            // The file is written only when the id is present. Remove drops just its first
            // occurrence.
            if (blockList.Contains(id))
            {
                blockList.Remove(id);
                this.SaveBlockValue(blockList, watchRange);
            }
        }

        /// <summary>
        /// 重建配置文件
        /// </summary>
        public void RebuildNewConfigurationFile(WatchRange watchRange)
        {
            try
            {
                // Each branch replaces all three stored objects of one store with fresh defaults.
                // A range that is neither store writes nothing.
                if (IsFuturesStore(watchRange))
                {
                    ConfigAccessor.Set(new FuturesCheckBoxItemModel());
                    ConfigAccessor.Set(new FuturesWatchAssistAllParameterModel());
                    ConfigAccessor.Set(new WatchAssistSelfBlockModel(), "FutureWatchAssistSelfBlock");
                }
                else if (IsOptionStore(watchRange))
                {
                    ConfigAccessor.Set(new OptionCheckBoxItemModel());
                    ConfigAccessor.Set(new OptionWatchAssistAllParameterModel());
                    ConfigAccessor.Set(new WatchAssistSelfBlockModel(), "OptionWatchAssistSelfBlock");
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistRebuildNewConfigurationFileError:" + e.Message);
            }
        }

        /// <summary>
        /// 获取子节点的集合
        /// </summary>
        public Dictionary<string, CheckBoxItemModel> GetAllCheckValue(WatchRange watchRange)
        {
            Dictionary<string, CheckBoxItemModel> dicNode = new Dictionary<string, CheckBoxItemModel>();

            try
            {
                CheckBoxItemModel nodeModel = GetStoredTree(watchRange);

                // Missing tree: write defaults and read again once; if the rebuilt tree still
                // cannot be read, an empty dictionary is returned.
                if (nodeModel == null)
                {
                    this.RebuildNewConfigurationFile(watchRange);
                    nodeModel = GetStoredTree(watchRange);
                }

                this.GetChildrenNode(nodeModel, ref dicNode);
                return dicNode;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistGetAllCheckValueError:" + e.Message);
                // After an exception, the store is reset to defaults and the nodes gathered so far
                // are returned, possibly none.
                this.RebuildNewConfigurationFile(watchRange);
                return dicNode;
            }
        }

        /// <summary>
        /// 获得子节点
        /// </summary>
        public void GetChildrenNode(CheckBoxItemModel nodeModel, ref Dictionary<string, CheckBoxItemModel> dicNodes)
        {
            // Traversal is depth-first and keyed by Name. A later node with a repeated name
            // overwrites an earlier one. A node with an empty name is skipped together with its
            // whole subtree.
            if (nodeModel != null && !string.IsNullOrEmpty(nodeModel.Name))
            {
                dicNodes[nodeModel.Name] = nodeModel;

                if (nodeModel.Children != null)
                {
                    foreach (var tmpNodeModel in nodeModel.Children)
                    {
                        this.GetChildrenNode(tmpNodeModel, ref dicNodes);
                    }
                }
            }
        }

        /// <summary>
        /// 获取参数设置信息
        /// </summary>
        public WatchAssistAllParameterModel GetAllParameterValue(WatchRange watchRange)
        {
            try
            {
                WatchAssistAllParameterModel defaultModel;
                if (IsFuturesStore(watchRange))
                {
                    defaultModel = new FuturesWatchAssistAllParameterModel();
                }
                else
                {
                    defaultModel = new OptionWatchAssistAllParameterModel();
                }

                WatchAssistAllParameterModel parameterModel;

                // Non-futures ranges read and default to the option model, so the stored type
                // always matches the default built above.
                if (IsFuturesStore(watchRange))
                {
                    parameterModel = ConfigAccessor.Get<FuturesWatchAssistAllParameterModel>();
                }
                else
                {
                    parameterModel = ConfigAccessor.Get<OptionWatchAssistAllParameterModel>();
                }

                if (parameterModel != null)
                {
                    defaultModel = parameterModel;
                }

                // The model is corrected first with the range, then given the radio checks. The
                // returned model is not written back here.
                defaultModel.CheckAndCorrectModel(watchRange);

                this.CheckNecessaryCondition(defaultModel);

                return defaultModel;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("FuturesWatchAssistGetAllCheckValueError:" + e.Message);
                this.RebuildNewConfigurationFile(watchRange);
                // After an exception, both stored files are reset. A bare default model is
                // returned without CheckAndCorrectModel or the radio checks.
                WatchAssistAllParameterModel parameterModel;
                if (IsFuturesStore(watchRange))
                {
                    parameterModel = new FuturesWatchAssistAllParameterModel();
                }
                else
                {
                    parameterModel = new OptionWatchAssistAllParameterModel();
                }
                return parameterModel;
            }
        }

        /// <summary>
        /// 保存参数设置信息
        /// </summary>
        public void SaveAllParameterValue(WatchAssistAllParameterModel model,WatchRange watchRange)
        {
            // Fixes the radios before saving. The model's runtime type must match the store,
            // futures for futures ranges and option otherwise, or the cast throws.
            this.CheckNecessaryCondition(model);
            if (IsFuturesStore(watchRange))
            {
                ConfigAccessor.Set<FuturesWatchAssistAllParameterModel>((FuturesWatchAssistAllParameterModel)model);
            }
            else
            {
                ConfigAccessor.Set<OptionWatchAssistAllParameterModel>((OptionWatchAssistAllParameterModel)model);
            }
        }
        
        /// <summary>
        /// 检查必要的条件
        /// </summary>
        public void CheckNecessaryCondition(WatchAssistAllParameterModel model)
        {
            try
            {
                // Each pair of radios must have at least one selected. When both are off,
                // HandRadio is chosen. For example, MultipleRadio=false and HandRadio=false
                // becomes HandRadio=true.
                if (!model.WatchAssistBigBuyModel.MultipleRadio && !model.WatchAssistBigBuyModel.HandRadio)
                {
                    model.WatchAssistBigBuyModel.HandRadio = true;
                }

                if (!model.WatchAssistBigSellModel.MultipleRadio && !model.WatchAssistBigSellModel.HandRadio)
                {
                    model.WatchAssistBigSellModel.HandRadio = true;
                }

                if (!model.WatchAssistTopRiseVolumeSlumpModel.HandRadio && !model.WatchAssistTopRiseVolumeSlumpModel.PercentRadio)
                {
                    model.WatchAssistTopRiseVolumeSlumpModel.HandRadio = true;
                }

                if (!model.WatchAssistTopFallVolumeSlumpModel.HandRadio && !model.WatchAssistTopFallVolumeSlumpModel.PercentRadio)
                {
                    model.WatchAssistTopFallVolumeSlumpModel.HandRadio = true;
                }
            }
            catch (Exception e)
            {
                // A null sub-model throws at its check. The error is logged, and the remaining
                // checks in this method are skipped.
                LogHelper.Quote.LogError("FuturesWatchAssistManager.CheckNecessaryCondition ErrorMessage:" + e.Message);
            }
        }

        /// <summary>
        /// 获取目标节点
        /// </summary>
        public CheckBoxItemModel GetTargetNode(string nodeName, WatchRange watchRange)
        {
            CheckBoxItemModel nodeModel;

            // Here only option ranges read the option tree, and every other range reads the
            // futures tree.
            if (IsOptionStore(watchRange))
            {
                nodeModel = ConfigAccessor.Get<OptionCheckBoxItemModel>();
            }
            else
            {
                nodeModel = ConfigAccessor.Get<FuturesCheckBoxItemModel>();
            }

            if (nodeModel != null && !string.IsNullOrEmpty(nodeModel.Name))
            {
                //判断一级节点名称是否为需要的
                if (nodeModel.Name.Equals(nodeName))
                {
                    return nodeModel;
                }

                if (nodeModel.Children != null)
                {
                    // Only the root and its direct children are searched. Deeper nodes are never
                    // returned, and no match gives null.
                    foreach (CheckBoxItemModel childModel in nodeModel.Children)
                    {
                        if (childModel.Name.Equals(nodeName))
                        {
                            return childModel;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 开启时检查本地文件是否存在
        /// </summary>
        public void CheckFile()
        {
            // Caches both roots so SaveCheckValue can edit them. Either root is null when its file
            // is missing.
            FuturesCheckBoxItemModel futuresRootModel = ConfigAccessor.Get<FuturesCheckBoxItemModel>();
            this._futuresRootModel = futuresRootModel;

            OptionCheckBoxItemModel optionRootModel = ConfigAccessor.Get<OptionCheckBoxItemModel>();
            this._optionRootModel = optionRootModel;
        }

        /// <summary>
        /// 保存时检查本地文件是否存在
        /// </summary>
        public void SaveFile()
        {
            // Writes back only the roots that CheckFile found. A store with no file stays missing.
            if (this._futuresRootModel != null)
            {
                ConfigAccessor.Set(this._futuresRootModel);
            }
            if (this._optionRootModel != null)
            {
                ConfigAccessor.Set(this._optionRootModel);
            }
        }

        public void SaveCheckValue(CheckBoxItemModel headNode, ObservableCollection<CheckBoxItemModel> childNodes,WatchRange watchRange = WatchRange.FuturesWatch)
        {
            CheckBoxItemModel rootModel;
            // Works on the roots cached by CheckFile, not on a fresh read. Nothing is stored until
            // SaveFile runs, and a null cache makes this call do nothing.
            if (IsOptionStore(watchRange))
            {
                rootModel = this._optionRootModel;
            }
            else
            {
                rootModel = this._futuresRootModel;
            }
            if (rootModel != null && headNode != null)
            {
                //只有一级节点的情况下
                if (rootModel.Name.Equals(headNode.Name))
                {
                    rootModel.IsChecked = headNode.IsChecked;

                    if (childNodes != null)
                    {
                        // ToList builds a new list, so later changes to the observable collection
                        // do not reach the stored tree.
                        rootModel.Children = childNodes.ToList();
                    }
                }
                else
                {
                    //二级节点以下
                    if (rootModel.Children != null)
                    {
                        for (int i = 0; i < rootModel.Children.Count; i++)
                        {
                            var childModel = rootModel.Children[i];
                            // Only first-level children are matched by name. The loop stops at the
                            // first match that has child nodes. When childNodes is null, only the
                            // checked flags of matching children change, and the loop continues.
                            if (childModel != null && childModel.Name.Equals(headNode.Name))
                            {
                                childModel.IsChecked = headNode.IsChecked;
                                if (childNodes != null)
                                {
                                    childModel.Children = childNodes.ToList();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 检查上个版本的参数设置文件中是否有不存在的值，如果有则将其覆盖掉
        /// </summary>
        private void CheckIfAddNewNode(WatchRange watchRange)
        {
            try
            {
                // The default tree is the template. Only checked flags come from the stored tree,
                // so the written result has the default structure.
                CheckBoxItemModel defaultClass = CreateDefault(watchRange);

                CheckBoxItemModel localClass;
                if (IsOptionStore(watchRange))
                {
                    localClass = ConfigAccessor.Get<OptionCheckBoxItemModel>();
                }
                else
                {
                    localClass = ConfigAccessor.Get<FuturesCheckBoxItemModel>();
                }

                if (localClass == null)
                {
                    // With no stored tree, nothing is written, and the file stays missing until
                    // something rebuilds it.
                    return;
                }

                // The root's flag is copied only when the root names agree.
                if (defaultClass.Name.Equals(localClass.Name))
                {
                    defaultClass.IsChecked = localClass.IsChecked;
                }

                foreach (CheckBoxItemModel childModel1 in defaultClass.Children)
                {
                    // A null child list in the stored tree throws here. The catch logs the error,
                    // and the file is left as it was.
                    foreach (CheckBoxItemModel childModel2 in localClass.Children)
                    {
                        if (childModel1.Name.Equals(childModel2.Name))
                        {
                            childModel1.IsChecked = childModel2.IsChecked;
                            if (childModel1.Children != null && childModel2.Children != null)
                            {
                                this.ReplaceDefaultChecked(childModel2.Children, childModel1.Children);
                            }
                        }
                    }
                }
                // The merged default tree replaces the stored one.
                if (IsFuturesStore(watchRange))
                {
                    ConfigAccessor.Set(defaultClass as FuturesCheckBoxItemModel);
                }
                else
                {
                    ConfigAccessor.Set(defaultClass as OptionCheckBoxItemModel);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError($"FuturesWatchAssistManager.CheckIfAddNewNode Error:{e}");
            }
        }

        private void ReplaceDefaultChecked(List<CheckBoxItemModel> localModel, List<CheckBoxItemModel> defaultModel)
        {
            // Copies IsChecked from a stored node to the default node with the same name, then
            // descends into the children of both.
            foreach (CheckBoxItemModel childModel1 in localModel)
            {
                foreach (CheckBoxItemModel childModel2 in defaultModel)
                {
                    if (childModel1.Name.Equals(childModel2.Name))
                    {
                        childModel2.IsChecked = childModel1.IsChecked;
                    }
                    if (childModel2.Children != null && childModel1.Children !=null)
                    {
                        this.ReplaceDefaultChecked(childModel1.Children, childModel2.Children);
                    }
                }
            }
        }

        public static CheckBoxItemModel CreateDefault(WatchRange watchRange)
        {
            CheckBoxItemModel defaultClass;
            // Futures ranges get the futures model, and every other range gets the option model.
            if (IsFuturesStore(watchRange))
            {
                defaultClass = new FuturesCheckBoxItemModel();
            }
            else
            {
                defaultClass = new OptionCheckBoxItemModel();
            }
            return defaultClass;
        }

    }
}
