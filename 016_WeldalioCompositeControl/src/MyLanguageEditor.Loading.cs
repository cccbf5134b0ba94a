/*
 * Sets up the formula text editor, fills the two indicator trees and pushes the current formula to
 * the chart for a test run. LoadTextEditorExtraResources hosts _currentFormulaEditor and
 * configures it: brushes, font, event handlers, a context menu, the code-completion behaviour,
 * syntax highlighting and a ScrollViewer style. LoadAllIndicatorAsync rebuilds the top tree (main
 * and deputy chart nodes built from _addedIndicatorList) and the bottom tree (custom, system and
 * square groups built from every cached indicator). It then orders the custom groups from
 * _customGroupOrderListCache, restores tabs from _dragTabCollectionsCache, rebinds the item
 * sources and can open a starting indicator. Both tree passes share one id-to-view-model
 * dictionary, so an indicator on the chart is the same view model instance in both trees.
 * RunIndicatorParseAndCalResultAsync copies the editor text, parameters and line style into
 * _formulaGettableInterface and then shows or replots the candle chart group.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Flight.Base;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Media;
using ICandleChartGroupGettable = Weldalio.DataVisualization.Interface.ICandleChartGroupGettable;
using Jalsavan.Sdk;
using Security = Weldalio.Core.Security;
using Weldalio.Api.Quotes;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Reflection;
using System.Xml;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.Util;
using Microsoft.Xaml.Behaviors;
using Thread = System.Threading.Thread;
using System.Collections.Concurrent;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Threading;
using System.Security;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl
{
    public partial class MyLanguageEditor : Border, IFuncEditor
    {
        /// <summary>
        /// Each call subscribes the same handlers again, so a second call would raise each editor
        /// event handler twice. A second call also adds the ScrollViewer style under a key that
        /// already exists.
        /// </summary>
        private void LoadTextEditorExtraResources()
        {
            #region TextEditor

            formulaEditorContainer.Child = _currentFormulaEditor;
            _currentFormulaEditor.SetBackgroundKey(BrushKeys.F1);
            _currentFormulaEditor.SetForegroundKey(BrushKeys.C1);
            // The as cast gives null when the font resource is missing or is not a FontFamily.
            _currentFormulaEditor.FontFamily = Application.Current.Resources[FontKeys.Family] as FontFamily;
            _currentFormulaEditor.GotFocus += currentFormulaEditor_GotFocus;
            _currentFormulaEditor.GotKeyboardFocus += currentFormulaEditor_GotKeyboardFocus;
            _currentFormulaEditor.TextChanged += currentFormulaEditor_TextChanged;
            // The Preview events fire before the editor handles the input, so these handlers see
            // typed text, keys and wheel moves first and can mark them handled.
            _currentFormulaEditor.PreviewTextInput += currentFormulaEditor_PreviewTextInput;
            _currentFormulaEditor.PreviewKeyDown += currentFormulaEditor_PreviewKeyDown;
            _currentFormulaEditor.PreviewMouseWheel += currentFormulaEditor_PreviewMouseWheel;

            // The editor uses the _textEditorOption instance itself, so later changes to that
            // object apply to this editor.
            _currentFormulaEditor.Options = _textEditorOption;
            // The binding has no Source, so it resolves IsReadOnly on whatever DataContext the
            // editor inherits.
            var isReadOnlyBinding = new Binding("IsReadOnly");
            _currentFormulaEditor.SetBinding(TextEditor.IsReadOnlyProperty, isReadOnlyBinding);

            #region 右键菜单

            // Each item uses a routed ApplicationCommands command that the editor handles.
            // InputGestureText only sets the shortcut text the menu displays and binds no key.
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(new MenuItem { Header = "全选", Command = ApplicationCommands.SelectAll, InputGestureText = "Ctrl+A" });
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(new MenuItem { Header = "复制", Command = ApplicationCommands.Copy, InputGestureText = "Ctrl+C" });
            contextMenu.Items.Add(new MenuItem { Header = "剪切", Command = ApplicationCommands.Cut, InputGestureText = "Ctrl+X" });

            contextMenu.Items.Add(new MenuItem { Header = "粘贴", Command = ApplicationCommands.Paste, InputGestureText = "Ctrl+V" });
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(new MenuItem { Header = "撤销", Command = ApplicationCommands.Undo, InputGestureText = "Ctrl+Z" });
            _currentFormulaEditor.ContextMenu = contextMenu;

            #endregion

            #region TextEditExtension

            #region CodeCompletion

            // The completion behaviour is attached through the behaviours collection, which hands
            // it the editor instance as its associated object.
            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(_currentFormulaEditor).Add(_codeCompletionBehaviour);

            #endregion CodeCompletion

            #endregion TextEditExtension

            #region SyntaxHighlighting

            // The name must match the manifest name of the embedded .xshd file.
            // GetManifestResourceStream returns null when no resource has that name, hence the
            // explicit throw.
            using (var s = typeof(MyLanguageEditor).Assembly.GetManifestResourceStream("Weldalio.CompositeControl.IndicatorEditor.CustomHighlighting.xshd"))
            {
                if (s == null)
                {
                    throw new InvalidOperationException("Could not find embedded resource");
                }
                using XmlReader reader = new XmlTextReader(s);
                // The XSHD definition is parsed against HighlightingManager.Instance, so it can
                // refer to highlightings registered there. The reader is disposed at the end of
                // this block, before the stream.
                var customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                _currentFormulaEditor.SyntaxHighlighting = customHighlighting;
            }

            #endregion

            #region 设置TextEditor内ScrollViewer

            // Keyed by type, the style becomes the implicit style for every ScrollViewer under
            // this control, including the one inside the TextEditor. If the resource is missing,
            // null is stored.
            var scrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            Resources.Add(typeof(ScrollViewer), scrollViewerStyle);

            #endregion TextEditorExtraResources

            #endregion
        }

        /// <summary>
        /// openingIndicatorId selects the view model to show at start, and isNeedOpenDragTab
        /// decides whether it is opened. The continuation after the await runs on the captured
        /// context, and it changes bound collections, so the method is called from the UI thread.
        /// </summary>
        private async Task LoadAllIndicatorAsync(string openingIndicatorId, bool isNeedOpenDragTab)
        {
            // This detaches the tab control while DragTabItemViewModels is cleared and refilled.
            // BindDataContext reattaches it near the end.
            formulaHeaderDragTabControl.ItemsSource = null;
            _leftTopRootVM.ChildItems.Clear();
            _leftBottomRootVM.ChildItems.Clear();
            DragTabItemViewModels.Clear();
            LeftTreeViewItemViewModel? startedViewModel = null;
            // Maps an indicator id to its view model. It is filled by the chart pass and reused by
            // the group pass and by the tab restore.
            Dictionary<string, LeftTreeViewItemViewModel> addedIndicatorDic = new();
            //添加主图副图节点
            LeftTreeViewItemViewModel topMainChart = new LeftTreeViewItemViewModel(MainChart, true, IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription(), true, MainChart)
            {
                CurrentIsExpanded = true,
                IsCloudSync = 0,
                IsRootGroup = true
            };
            LeftTreeViewItemViewModel topDeputyChart = new LeftTreeViewItemViewModel(DeputyChart, false, IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription(), true, DeputyChart)
            {
                CurrentIsExpanded = true,
                IsCloudSync = 0,
                IsRootGroup = true
            };

            foreach (var indicatorId in _addedIndicatorList)
            {
                // Ids whose model is not found in IndicatorConfig are logged and skipped.
                var indicatorModel = IndicatorConfig.GetIndicatorModelById(indicatorId);
                if (indicatorModel == null)
                {
                    LogHelper.Quote.LogError($"MyLanguageEditor LoadAllIndicatorAsync Not Found Model, Id is {indicatorId} ");
                    continue;
                }
                var vm = CreateViewModelByIndicatorModel(indicatorModel);

                if (indicatorModel != null && vm != null)
                {
                    // Matches a name made of a non-empty stem plus SelfIndicatorEndStr, where the
                    // stem is a value in IndicatorKeyToPackName. For example, stem "ABC" plus the
                    // suffix matches when "ABC" is a pack name, but the suffix alone fails the
                    // length test. Only the first match is kept.
                    if (indicatorModel.Name.EndsWith(IndicatorConfig.SelfIndicatorEndStr)
                        && indicatorModel.Name.Length >= IndicatorConfig.SelfIndicatorEndStr.Length + 1
                    && IndicatorConfig.Instance.IndicatorKeyToPackName.ContainsValue(
                            indicatorModel.Name.Remove(indicatorModel.Name.Length - IndicatorConfig.SelfIndicatorEndStr.Length, IndicatorConfig.SelfIndicatorEndStr.Length))
                    && _firstChangeNameTipViewModel == null)
                    {
                        _firstChangeNameTipViewModel = vm;
                    }

                    // The only indicator left out is CandleFutureQZXIndicatorId on a deputy chart,
                    // when the editor was not opened from Option and the security is not a
                    // treasury future.
                    if (indicatorModel.IsMain 
                        || _indicatorManagerFromType == IndicatorManagerFromType.Option
                        || !indicatorId.Equals(IndicatorIds.CandleFutureQZXIndicatorId) || _localSecurity.IsTreasuryFuture())
                    {
                        vm.IsAddedToChart = true;
                        if (openingIndicatorId == indicatorModel.IndicatorId)
                        {
                            startedViewModel = vm;
                        }
                        // Add throws on a duplicate key, so an id that passes the filter twice in
                        // _addedIndicatorList would abort the load.
                        addedIndicatorDic.Add(indicatorModel.IndicatorId, vm);
                        if (indicatorModel.IsMain)
                        {
                            topMainChart.ChildItems.Add(vm);
                        }
                        else
                        {
                            topDeputyChart.ChildItems.Add(vm);
                        }
                    }
   
                }

            }

            // The top tree always has exactly these two roots.
            _leftTopRootVM.ChildItems.Add(topMainChart);
            _leftTopRootVM.ChildItems.Add(topDeputyChart);

            LeftTreeViewItemViewModel customGroupRoot = new LeftTreeViewItemViewModel(SelfIndicatorGroupName, false, IndicatorCloudEnum.IndicatorTypeEnum.Custom.GetDescription(), true, SelfIndicatorGroupName)
            {
                CurrentIsExpanded = true,
                IsCloudSync = 0,
                IsRootGroup = true
            };
            LeftTreeViewItemViewModel defaultGroup = new LeftTreeViewItemViewModel(DefaultGroupName, false, IndicatorCloudEnum.IndicatorTypeEnum.Custom.GetDescription(), true, DefaultGroupName)
            {
                CurrentIsExpanded = true,
                IsCloudSync = 0,
            };
            LeftTreeViewItemViewModel systemGroupRoot = new LeftTreeViewItemViewModel(SystemGroupName, false, IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription(), true, SystemGroupName)
            {
                IsCloudSync = 0,
                IsRootGroup = true,
            };
            LeftTreeViewItemViewModel squareGroupRoot = new LeftTreeViewItemViewModel(SquareGroupName, false, IndicatorCloudEnum.IndicatorTypeEnum.Square.GetDescription(), true, SquareGroupName)
            {
                IsCloudSync = 0,
                IsRootGroup = true,
            };
            // System and square groups use SortedDictionary, so they come out ordered by category
            // name. Custom groups use a plain Dictionary and are ordered later from the cached
            // order.
            SortedDictionary<string, LeftTreeViewItemViewModel> systemGroupDic = new SortedDictionary<string, LeftTreeViewItemViewModel>();
            Dictionary<string, LeftTreeViewItemViewModel> customGroupDic = new Dictionary<string, LeftTreeViewItemViewModel>();
            SortedDictionary<string, LeftTreeViewItemViewModel> squareGroupDic = new SortedDictionary<string, LeftTreeViewItemViewModel>();

            // For each custom category, this holds the position at which the next on-chart
            // indicator is inserted. The default group starts at 0 but never uses it, because its
            // members take the append path below.
            Dictionary<string, int> customGroupIndexDic = new Dictionary<string, int>();
            customGroupIndexDic[DefaultGroupName] = 0;
            customGroupDic[DefaultGroupName] = defaultGroup;
            await IndicatorConfig.Instance.CheckUpdateCloudIndicatorAsync();
            // Every cached indicator is visited, including those already placed under the chart
            // nodes.
            var allIndicatorList = IndicatorConfig.Instance.GetAllIndicatorCacheAsync();
            foreach (var indicatorModel in allIndicatorList)
            {
                if (indicatorModel == null
                    || string.IsNullOrEmpty(indicatorModel.IndicatorId))
                {
                    continue;
                }
                // Keeps the value 1 unless a new custom category sets it again or a tracked index
                // replaces it below.
                int index = 1;

                LeftTreeViewItemViewModel? groupVm = null;
                var category = indicatorModel.Category;

                if (!string.IsNullOrEmpty(category)
                )
                {
                    // For a custom indicator whose category already exists (the default group
                    // always does), TryGetValue leaves the existing group in groupVm, and the
                    // else-if branches fail on the type test.
                    if (indicatorModel.IndicatorType == IndicatorCloudEnum.IndicatorTypeEnum.Custom.GetDescription() && !customGroupDic.TryGetValue(category, out groupVm) && !category.Equals(DefaultGroupName))
                    {
                        groupVm = new LeftTreeViewItemViewModel(category, indicatorModel.IsMain, indicatorModel.IndicatorType, true, category)
                        {
                            IsCloudSync = 0,
                        };
                        customGroupDic[category] = groupVm;
                        // A new category starts its insert position at 1.
                        customGroupIndexDic[indicatorModel.Category] = 1;
                        index = customGroupIndexDic[indicatorModel.Category];
                    }
                    else if (indicatorModel.IndicatorType == IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription() && !systemGroupDic.TryGetValue(category, out groupVm))
                    {
                        groupVm = new LeftTreeViewItemViewModel(category, indicatorModel.IsMain, indicatorModel.IndicatorType, true, category)
                        {
                            IsCloudSync = 0
                        };
                        systemGroupDic[category] = groupVm;
                    }
                    else if (indicatorModel.IndicatorType == IndicatorCloudEnum.IndicatorTypeEnum.Square.GetDescription() && !squareGroupDic.TryGetValue(category, out groupVm))
                    {
                        groupVm = new LeftTreeViewItemViewModel(category, indicatorModel.IsMain, indicatorModel.IndicatorType, true, category)
                        {
                            IsCloudSync = 0
                        };
                        squareGroupDic[category] = groupVm;
                    }

                    // A non-empty category whose indicator type is none of custom, system or
                    // square gives no group, so the indicator is dropped. An empty category falls
                    // through to the default group whatever its type.
                    if (groupVm == null)
                    {
                        continue;
                    }
                }

                LeftTreeViewItemViewModel? vm;
                // Reusing the chart-pass instance keeps IsAddedToChart and any edits shared
                // between the top and bottom trees.
                if (!addedIndicatorDic.TryGetValue(indicatorModel.IndicatorId, out vm))
                {
                    vm = CreateViewModelByIndicatorModel(indicatorModel);
                    addedIndicatorDic[indicatorModel.IndicatorId] = vm;
                }

                if (!string.IsNullOrEmpty(indicatorModel.Category) && !indicatorModel.Category.Equals(DefaultGroupName) && groupVm != null)
                {
                    var isSystemGroup = IndicatorConfig.IsSystemIndicator(indicatorModel.IndicatorType);
                    // Drafts, and indicators for which IsSystemIndicator returns true, are simply
                    // appended.
                    if (!vm.IsDraft&& !isSystemGroup)
                    {
                        if (customGroupIndexDic.TryGetValue(indicatorModel.Category, out var trackedIndex))
                        {
                            // The tracked index is capped at the current child count, so Insert
                            // cannot go out of range.
                            index = Math.Min(trackedIndex, groupVm.ChildItems.Count);
                        }
                        //保证已添加到TAB中的收藏指标优先在左树状结构内展示
                        if (!vm.IsAddedToChart)
                        {
                            // Trace for a new category: A (not on chart) gives [A] with index 1,
                            // and B (on chart) is inserted at 1 giving [A,B]. C (not on chart) is
                            // inserted at 0 giving [C,A,B] with index 2, and D (on chart) is
                            // inserted at 2 giving [C,A,D,B].
                            groupVm.ChildItems.Insert(0, vm);
                            customGroupIndexDic[indicatorModel.Category] = ++index;
                        }
                        else
                        {
                            if (groupVm.ChildItems.Count == 0)
                            {
                                groupVm.ChildItems.Add(vm);
                            }
                            else
                            {
                                groupVm.ChildItems.Insert(index, vm);
                            }
                        }
                    }
                    else
                    {
                        groupVm.ChildItems.Add(vm);
                    }
                }
                else
                {
                    defaultGroup.ChildItems.Add(vm);
                }

                // This also finds an opening indicator that is not on the chart. For one on the
                // chart it is the same instance as in the first pass.
                if (vm.IndicatorId == openingIndicatorId)
                {
                    startedViewModel = vm;
                }
                // Same suffix and pack-name test as in the chart pass, here applied to the node
                // name. It only fires if that pass found nothing.
                if (_firstChangeNameTipViewModel == null
                    && vm.NodeName.EndsWith(IndicatorConfig.SelfIndicatorEndStr)
                    && vm.NodeName.Length >= IndicatorConfig.SelfIndicatorEndStr.Length + 1
                    && IndicatorConfig.Instance.IndicatorKeyToPackName.ContainsValue(vm.NodeName.Remove(vm.NodeName.Length - IndicatorConfig.SelfIndicatorEndStr.Length, IndicatorConfig.SelfIndicatorEndStr.Length)))
                {
                    _firstChangeNameTipViewModel = vm;
                }
            }


            #region 指标分组的序列化+指标分组的指标序列化

            // Each cached entry has the form "group|item,item,...", and any entry without exactly
            // one '|' is ignored.
            if (_customGroupOrderListCache != null && _customGroupOrderListCache.Count > 0)
            {
                //记录指标分组被删除，顺便记录修改前后的分组顺序
                if (_customGroupOrderListCache.Except(customGroupDic.Keys).ToList().Count > 0 ||
                    customGroupDic.Keys.Except(_customGroupOrderListCache).ToList().Count > 0)
                {

                    // dic maps each saved group to its saved item order, converted to ids by
                    // TransNameListToIds. oldList keeps the saved order of the groups.
                    Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
                    List<string> oldList = new List<string>();
                    foreach (var item in _customGroupOrderListCache)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            string[] arr = item.Split('|');
                            if (arr.Length == 2)
                            {
                                string groupName = arr[0];
                                if (!string.IsNullOrEmpty(groupName))
                                {
                                    List<string> orderList = arr[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x)
                                        .ToList();
                                    orderList = TransNameListToIds(orderList, allIndicatorList);
                                    oldList.Add(groupName);
                                    dic[groupName] = orderList;
                                }
                            }

                        }
                    }

                    // Groups missing from oldList get IndexOf -1 and sort first. OrderBy is
                    // stable, so those groups keep their relative enumeration order.
                    foreach (var item in customGroupDic.Keys.OrderBy((v) => oldList.IndexOf(v)))
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            customGroupDic.TryGetValue(item, out LeftTreeViewItemViewModel groupVm);
                            if (groupVm != null)
                            {
                                dic.TryGetValue(item, out var oldOrderList);
                                if (oldOrderList == null || oldOrderList.Count < 1)
                                {
                                    //没找到之前的顺序，排序
                                    customGroupRoot.ChildItems.Add(groupVm);
                                }
                                else
                                {
                                    // Children missing from the saved order get -1 and move to the
                                    // front. For example, with saved order [b,a] and children
                                    // [a,c,b], the keys are a=1, c=-1, b=0, which gives [c,b,a].
                                    List<LeftTreeViewItemViewModel> list = groupVm.ChildItems.OrderBy((v) => oldOrderList.IndexOf(v.IndicatorId))
                                        .ToList();

                                    groupVm.ChildItems.Clear();
                                    groupVm.ChildItems.AddRange(list);
                                    customGroupRoot.ChildItems.Add(groupVm);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //以字典排序为准
                    foreach (var item in _customGroupOrderListCache)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            string[] arr = item.Split('|');
                            if (arr.Length == 2)
                            {
                                string groupName = arr[0];
                                customGroupDic.TryGetValue(groupName, out LeftTreeViewItemViewModel groupVm);
                                if (groupVm == null)
                                {
                                    // A group that is cached but no longer found gets an empty
                                    // node. The TempIndicatorId prefix is stripped from its
                                    // display name, while the last constructor argument keeps the
                                    // full name.
                                    string newGroupName = groupName;
                                    if (groupName.StartsWith(IndicatorConfig.TempIndicatorId))
                                    {
                                        newGroupName = groupName.Replace(IndicatorConfig.TempIndicatorId, "");
                                    }

                                    groupVm = new LeftTreeViewItemViewModel(newGroupName, false,
                                        IndicatorCloudEnum.IndicatorTypeEnum.Custom.GetDescription(), true, groupName);
                                    customGroupRoot.ChildItems.Add(groupVm);
                                }
                                else
                                {
                                    var orderList = arr[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(x => x)
                                        .ToList();
                                    orderList = TransNameListToIds(orderList, allIndicatorList);
                                    List<LeftTreeViewItemViewModel> list = groupVm.ChildItems.OrderBy((v) => orderList.IndexOf(v.IndicatorId))
                                        .ToList();
                                    groupVm.ChildItems.Clear();
                                    groupVm.ChildItems.AddRange(list);
                                    customGroupRoot.ChildItems.Add(groupVm);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //不存在收藏指标，需要创建一个默认的空白的指标
                if (defaultGroup.ChildItems.Count == 0)
                {
                    var defaultIndicatorName = GetNextNewIndicatorName();
                    LeftTreeViewItemViewModel childVM = new LeftTreeViewItemViewModel(defaultIndicatorName, false, IndicatorCloudEnum.IndicatorTypeEnum.Custom.GetDescription(), false, string.Empty)
                    {
                        SourceCode = IndicatorFileHelper.DefaultSource,
                        Category = defaultGroup.NodeName,
                        IsDraft = true,
                        IsCloudSync = 1
                    };
                    defaultGroup.ChildItems.Add(childVM);
                    IndicatorModel model = await CreateNewIndicatorModelAsync(childVM);
                    childVM.IndicatorId = model.IndicatorId;
                    model.SourceCode = IndicatorFileHelper.DefaultSource;
                    IndicatorConfig.AddIndicatorToCache(model);
                }

                // Without a cached order, the custom groups appear in dictionary enumeration
                // order.
                customGroupRoot.ChildItems.AddRange(customGroupDic.Values);
            }
            #endregion

            _leftBottomRootVM.ChildItems.Add(customGroupRoot);

            #region 自建指标分组 + 系统指标分组
            // A default KeyValuePair has a null Value, and the check below uses that to mean the
            // category was not found.
            KeyValuePair<string, LeftTreeViewItemViewModel> otherGroupModel = new KeyValuePair<string, LeftTreeViewItemViewModel>();
            foreach (var item in systemGroupDic)
            {
                if (item.Key == "其他指标")
                {
                    //将其他指标显示至指标列表最后
                    otherGroupModel = item;
                    continue;
                }
                systemGroupRoot.ChildItems.Add(item.Value);
            }
            _leftBottomRootVM.ChildItems.Add(systemGroupRoot);
            if (otherGroupModel.Value != null)
            {
                // The group is appended after every other system category, so it is always the
                // last child.
                systemGroupRoot.ChildItems.Add(otherGroupModel.Value);
            }

            if (squareGroupDic.Count == 0)
            {
                // With no square groups, one empty node flagged IsShowSquareAddTip stands in their
                // place.
                squareGroupRoot.ChildItems.Add(new LeftTreeViewItemViewModel(string.Empty, false, IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription(), false, string.Empty) { IsShowSquareAddTip = true });
            }
            else
            {
                foreach (var item in squareGroupDic)
                {
                    squareGroupRoot.ChildItems.Add(item.Value);
                }
            }

            _leftBottomRootVM.ChildItems.Add(squareGroupRoot);

            #endregion

            // These are the same collections cleared at the start, so each reload refills what the
            // trees already display.
            LeftTopTreeView.ItemsSource = _leftTopRootVM.ChildItems;
            LeftBottomTreeView.ItemsSource = _leftBottomRootVM.ChildItems;

            // Tabs come back in cached order. Ids without a view model are skipped, such as the
            // generated draft or indicators dropped for an unknown type.
            if (_dragTabCollectionsCache != null && _dragTabCollectionsCache.Count > 0)
            {
                foreach (var t in _dragTabCollectionsCache)
                {
                    if (addedIndicatorDic.TryGetValue(t, out var vm))
                    {
                        AddToDragTabItemCollctions(vm);
                    }
                }
            }

            // 没有找到初始展示展示指标，则使用组内第一个指标
            if (startedViewModel == null)
            {
                // startedViewModel stays null here when every custom group is empty.
                foreach (var item in customGroupRoot.ChildItems)
                {
                    if (item.ChildItems.Count > 0)
                    {
                        startedViewModel = item.ChildItems[0];
                        break;
                    }
                }
            }

            BindDataContext();

            if (isNeedOpenDragTab)
            {
                // Queued at Loaded priority, so it runs after the pending layout and binding work.
                // It is not awaited, so this method returns before the indicator opens.
                Dispatcher.InvokeAsync(() => OpenIndicatorByClickTreeViewItem(startedViewModel), DispatcherPriority.Loaded);
            }

        }
        /// <summary>
        /// Called after DragTabItemViewModels is refilled, so the tab control picks up the restored
        /// tabs.
        /// </summary>
        private void BindDataContext()
        {
            formulaPropertySettingGrid.ItemsSource = PropertySettingViewModels;
            formulaHeaderDragTabControl.ItemsSource = DragTabItemViewModels;
        }
        /// <summary>
        /// Returns false only when something in the try block throws, and that message goes to
        /// HandlePlotResult. It returns true when _formulaGettableInterface is null, even though
        /// nothing is then run.
        /// </summary>
        private async Task<bool> RunIndicatorParseAndCalResultAsync(LeftTreeViewItemViewModel vm, EditorClickFrom editorClickFrom)
        {
            try
            {
                _lastClickFrom = editorClickFrom;
                SetFormulaPack(vm.IsMainIndicator);
                if (_formulaGettableInterface != null)
                {
                    IsBtnClick = true;
                    _formulaGettableInterface.IsTestMode = true;
                    _formulaGettableInterface.IsLoadedSourceCode = false;
                    _formulaGettableInterface.CurFuncEditor = this;
                    // The editor text is the default source. A square indicator replaces it with
                    // the stored source passed through DesEncryptBase64 with the user id, but only
                    // when its model exists and a user id is set.
                    _formulaGettableInterface.EditorSourceCode = _currentFormulaEditor.Text;
                    if (vm.IndicatorTypeVM == IndicatorCloudEnum.IndicatorTypeEnum.Square.GetDescription())
                    {
                        var indicatorModel = IndicatorConfig.GetIndicatorModelById(vm.IndicatorId);
                        if (indicatorModel != null)
                        {
                            if (!string.IsNullOrEmpty(NewProtocol.CurrentToken.UserId))
                            {
                                _formulaGettableInterface.EditorSourceCode = Util.CryptoUtil.Cryptography.DesEncryptBase64(NewProtocol.CurrentToken.UserId, indicatorModel.SourceCode);
                            }
                        }
                    }
                    _formulaGettableInterface.Params = GetParamJsonStr(out var tmpSelfParamValues, out var tmpSelfParams,
                        out var tmpSelfParamTypes,out var tmpSelfChoicesValues);
                    _formulaGettableInterface.ExtraYAxisParams = GetExtraYAxisParams();
                    // vm supplies the line style JSON, and the second output is discarded.
                    _formulaGettableInterface.LineStyleStr = GetLineInfoModelJsonStr(vm,out _);
                    _formulaGettableInterface.TestModeIndicatorName = vm.NodeName;
                    if (_candleChartGroup != null)
                    {
                        if (_candleChartGroup is ICandleChartGroupGettable candleChartGroup)
                        {
                            // 点击了公式调试 峰值检测器需要先展示K线
                            if (chartGroupContainerGrid.Visibility == Visibility.Collapsed)
                            {
                                chartGroupContainerGrid.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                //重新加载时同样考虑出错情况
                                await candleChartGroup.DoRequestAndPlot();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandlePlotResult(false, ex.Message);
                return false;
            }
            return true;
        }
    }
}
