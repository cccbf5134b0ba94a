/*
 * Drives the indicator editor's tab strip, its two left trees and its formula text box. Opening,
 * closing, creating and copying indicators all end in OpenNewDragTabItemAsync, which loads the
 * chosen item into the editor. Several id sets are shared across these methods and decide whether
 * the draft-restore prompt appears and where source code is loaded from: _hadShownDraftWindowList,
 * _tempCache and _newAddedIndicator. Drag handling reorders tree collections, and it saves an
 * indicator only when a drag changes its category. Smaller helpers swap DataGrid cell templates,
 * insert function names, colors and icons at the caret, show validation tips, and build new
 * indicator models and view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.UI;
using Weldalio.Interface;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.UI.StandardWindows;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using Microsoft.Xaml.Behaviors.Core;
using Weldalio.Util;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Helper;
using Jalsavan.Sdk;
using Weldalio.Sdk.IndicatorCloudModel;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl
{
    public partial class MyLanguageEditor : IFuncEditor
    {
        #region 私有函数处理
        /// <summary>
        /// Loads an indicator into the editor in a fixed order: it may offer to restore a cloud
        /// draft, then refreshes the cloud cache, then loads parameters, source, extra Y-axis
        /// values and description. Create, copy and close all reuse this method to show their
        /// result.
        /// </summary>
        private async Task OpenNewDragTabItemAsync(LeftTreeViewItemViewModel? viewModel)
        {
            // Passing null (for example LastOrDefault on an empty tab list) or the item already on
            // display does nothing, so re-clicking the current tab never reloads it.
            if (viewModel == null || viewModel == _lastClickVM)
            {
                return;
            }
            if (viewModel.IsShowSquareAddTip)
            {
                return;
            }
            // The model must already be in the cache. Callers that create indicators add it there
            // before calling, or the method returns here.
            var indicatorModel = IndicatorConfig.GetIndicatorModelById(viewModel.IndicatorId);
            if (indicatorModel == null)
            {
                return;
            }

            var draftModel = IndicatorConfig.GetCloudDraftIndicator(viewModel.IndicatorId);
            // The draft prompt is skipped in three cases. The user already accepted for this id
            // during the current tab's life, the id has unsaved parameter edits in _tempCache, or
            // the indicator was created in this session.
            if (indicatorModel.IsCloudSync == 1 && draftModel != null
                                                && !_hadShownDraftWindowList.Contains(indicatorModel.IndicatorId) && !_tempCache.Contains(viewModel.IndicatorId) && !_newAddedIndicator.Contains(viewModel.IndicatorId))
            {
                var vm = new DialogWindowViewModel
                {
                    Title = "恢复草稿",
                    ContentText = "当前指标存在草稿内容，是否恢复草稿内容？",
                    RightButtonText = "取消",
                    LeftButtonText = "立即恢复"
                };
                var dialogResult = new DialogWindow(DialogWindowType.Normal, vm).ShowDialog();
                // Any result other than OK, including closing the dialog, deletes the draft. The
                // draft is then fetched again, and the id is dropped from _tempCache so the later
                // branch does not take the in-memory path.
                if (dialogResult != StandardDialogResult.OK)
                {
                    IndicatorConfig.DeleteCloudDraftIndicator(viewModel.IndicatorId);
                    draftModel = IndicatorConfig.GetCloudDraftIndicator(viewModel.IndicatorId);
                    if (_tempCache.Contains(viewModel.IndicatorId))
                    {
                        _tempCache.Remove(viewModel.IndicatorId);
                    }
                }
                else
                {
                    // Accepting records the id so the prompt is not repeated until the tab is
                    // closed. The item is also flagged as changed and as a draft, so it counts as
                    // unsaved.
                    _hadShownDraftWindowList.Add(indicatorModel.IndicatorId);
                    viewModel.SourceCodeHasChanged = true;
                    viewModel.IsDraft = true;
                }
            }
            // The id is captured before the await because the view model can be changed while the
            // cache refresh runs.
            var previouseIndicatorId = viewModel.IndicatorId;
            if (indicatorModel.IsCloudSync == 1)
            {
                // Refreshes this single indicator from the cloud, then reads it again. If the
                // refreshed cache no longer knows the id, the tree node, the top entry and any
                // draft are removed and nothing is loaded.
                await IndicatorConfig.UpdateCloudIndicatorCacheAsync(new List<IndicatorModel> { indicatorModel }, true);
                indicatorModel = IndicatorConfig.GetIndicatorModelById(viewModel.IndicatorId);
                if (indicatorModel == null)
                {
                    await DeleteIndicatorTreeView(viewModel);
                    RemoveFromTopCollection(viewModel.IndicatorId, viewModel.IsMainIndicator);
                    IndicatorConfig.DeleteCloudDraftIndicator(viewModel.IndicatorId);
                    return;
                }
            }
            // If the id changed during the await, the rest is skipped so data for the old id is
            // not loaded into the item.
            if (viewModel.IndicatorId != previouseIndicatorId)
            {
                return;
            }

            // The current view model is set before anything is loaded, because the loaders below
            // work against the item shown in the editor.
            SetCurrentViewModel(viewModel);
            LoadFormulaParamCollections(viewModel);
            // Source precedence is first the in-memory edits (null model, with only the source
            // reloaded), then the cloud draft, then the saved model.
            if (_tempCache.Contains(viewModel.IndicatorId))
            {
                LoadFormulaSourceCode(viewModel, null);
            }
            else if (indicatorModel.IsCloudSync == 1 && draftModel != null)
            {
                LoadFormulaSourceCode(viewModel, draftModel);
                LoadFormulaExtraYAxisParams(viewModel, draftModel);
                LoadFormulaDescription(viewModel, draftModel);
            }
            else
            {
                LoadFormulaSourceCode(viewModel, indicatorModel);
                LoadFormulaExtraYAxisParams(viewModel, indicatorModel);
                LoadFormulaDescription(viewModel, indicatorModel);
            }

            // Runs the chart-group close handler directly, with null sender and args.
            formulaChartGroupCloseIcon_PreviewMouseLeftButtonDown(null, null);
            // Testing is disabled for PC-achieve and Python indicators.
            indicatorTest.IsEnabled = !IndicatorConfig.IsPcAchieveIndicator(viewModel.IndicatorId) && !IndicatorConfig.IsPythonIndicator(viewModel.IndicatorId);
            if (indicatorPublishToSquare.Visibility == Visibility.Visible && !_isEnableIndicatorPublishBtn)
            {
                indicatorPublishToSquare.Visibility = Visibility.Collapsed;
            }

            // The copy hint appears only for system indicators that are neither Python nor
            // PC-achieve and whose source is not encrypted, so their code can be copied.
            CopySystemIndicatorTipPanel.Visibility = viewModel.IndicatorTypeVM == IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription() && !IndicatorConfig.IsPythonIndicator(viewModel.IndicatorId)
                                                     && !IndicatorConfig.IsPcAchieveIndicator(viewModel.IndicatorId) &&
                                                     indicatorModel is { SourceCodeEncrypt: false }
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Adds a tab at most once per id. It returns true even when the tab already exists, and
        /// false only for an empty id.
        /// </summary>
        private bool AddToDragTabItemCollctions(LeftTreeViewItemViewModel viewModel)
        {
            if (string.IsNullOrEmpty(viewModel.IndicatorId))
            {
                return false;
            }

            if (DragTabItemViewModels.FirstOrDefault(f => f.IndicatorId == viewModel.IndicatorId) == null)
            {
                DragTabItemViewModels.Add(viewModel);
            }
            return true;
        }

        /// <summary>
        /// Closing a tab first runs the unsaved-changes check. If that check fails, the tab stays
        /// open.
        /// </summary>
        private async Task DeleteDragTabItemAsync(LeftTreeViewItemViewModel viewModel)
        {
            if (!await CheckHasSavedAsync(viewModel))
            {
                return;
            }
            // The last remaining tab can never be closed.
            if (DragTabItemViewModels.Count == 1)
            {
                MessageTipWindowShow.GlobalTipShow("至少保留一个Tab", TipIconKeys.Warning);
                return;
            }
            DragTabItemViewModels.Remove(viewModel);
            // Forgetting the id means the draft prompt can appear again the next time this
            // indicator is opened.
            if (_hadShownDraftWindowList.Contains(viewModel.IndicatorId))
            {
                _hadShownDraftWindowList.Remove(viewModel.IndicatorId);
            }
            viewModel.CurrentSelected = false;
            // Ids are compared rather than references. Only when the closed tab was the one on
            // display is another tab loaded.
            if (!viewModel.IndicatorId.Equals(_lastClickVM.IndicatorId))
            {
                return;
            }
            //删除之后选中最后一个Item
            var viewModelToSelect = DragTabItemViewModels.LastOrDefault();
            await OpenNewDragTabItemAsync(viewModelToSelect);
        }

        private async Task ClickDragTabItemAsync(LeftTreeViewItemViewModel viewModel)
        {
            await OpenNewDragTabItemAsync(viewModel);
        }

        /// <summary>
        /// Shows the rename dialog modally, centered over the parent window and kept on top, and
        /// returns the dialog's result.
        /// </summary>
        private bool? GetDialogWindowResult(MyLanguageRenameViewModel viewModel)
        {
            var renameDialogWindow = new MyLanguageRenameWindow(viewModel)
            {
                Owner = _parentWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            renameDialogWindow.HideMaxAndMinBtn();
            renameDialogWindow.Topmost = true;
            return renameDialogWindow.ShowDialogWithLayer();
        }

        /// <summary>
        /// Reorders or regroups tree items after a drop. isInTopTreeViewDrag selects the top tree,
        /// which only reorders inside a group. The bottom tree supports reordering, moving items
        /// between categories and reordering categories.
        /// </summary>
        private async Task MoveDragItemAsync(LeftTreeViewItemViewModel draggingItem, 
            LeftTreeViewItemViewModel targetDragItem, bool isInTopTreeViewDrag)
        {
            if (isInTopTreeViewDrag)
            {
                // In the top tree, ChildItems[0] holds main-chart items and ChildItems[1] holds
                // the others. The target's IsMainIndicator decides which list is searched.
                var index = 0;
                if (!targetDragItem.IsMainIndicator)
                {
                    index = 1;
                }
                var sourceIndex = _leftTopRootVM.ChildItems[index].ChildItems.IndexOf(draggingItem);
                var targetIndex = _leftTopRootVM.ChildItems[index].ChildItems.IndexOf(targetDragItem);
                // Both items must be found in the same list. For example, Move(4, 1) puts the
                // dragged item at index 1 and shifts the items that were at 1 to 3 down by one.
                if (sourceIndex != -1 && targetIndex != -1)
                {
                    _leftTopRootVM.ChildItems[index].ChildItems.Move(sourceIndex, targetIndex);
                }
                return;//上边的Item不支持跨分组拖动
            }
            //下边的Item，在一个视图内完成，会支持分组内的排序，以及跨分组拖动
            var rootVm = _leftBottomRootVM.ChildItems[0];
            if (targetDragItem.IsGroup)
            {
                if (IndicatorConfig.IsSystemIndicator(targetDragItem.IndicatorTypeVM))//系统目录不支持拖动
                {
                    return;
                }
                if (IndicatorConfig.IsSystemIndicator(draggingItem.IndicatorTypeVM))//系统指标目录不支持拖动
                {
                    return;
                }
                // The target index is taken before the removal. With groups [A,B,C], dragging A
                // onto C gives toIndex 2, then [B,C], then [B,C,A]. Dragging C onto A gives
                // [C,A,B]. Only the collection changes here; nothing is saved.
                if (draggingItem.IsGroup)
                {
                    //只涉及到Category顺序改变
                    var toIndex = rootVm.ChildItems.IndexOf(targetDragItem);
                    rootVm.ChildItems.Remove(draggingItem);
                    rootVm.ChildItems.Insert(toIndex, draggingItem);
                }
                else
                {
                    if (targetDragItem.NodeName == SelfIndicatorGroupName || draggingItem.Category == targetDragItem.Category)//免费用户的“我的专属”暂时不支持拖动到生产或者系统分组，会转接到我的专属下的指标去了
                    {
                        return;//通用目录不支持拖动到指标
                    }
                    //拖动改变Category
                    foreach (var child in rootVm.ChildItems)
                    {
                        if (child.NodeName != draggingItem.Category)
                        {
                            continue;
                        }
                        child.ChildItems.Remove(draggingItem);
                        break;
                    }
                    foreach (var real in rootVm.ChildItems)
                    {
                        if (real.NodeName != targetDragItem.NodeName)
                        {
                            continue;
                        }
                        draggingItem.Category = targetDragItem.NodeName;
                        real.ChildItems.Insert(0, draggingItem);
                        break;
                    }
                    // Only indicators in the user dictionary whose stored category differs are
                    // changed. For those, the group is reloaded and the model is saved with the
                    // new category.
                    IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(draggingItem.IndicatorId, out var indicatorModel);
                    if (indicatorModel != null && indicatorModel.Category != draggingItem.Category)
                    {
                        indicatorModel.Category = draggingItem.Category;
                        LoadCurrentGroup(draggingItem, true);
                        var updateSaveResult = await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel, false);
                        await AfterSaveIndicatorAsync(indicatorModel, updateSaveResult, false);
                    }
                }
            }
            else
            {
                // A group dropped onto an indicator is ignored.
                if (draggingItem.IsGroup)
                {
                    return;
                }
                // Within one category, Move shifts the dragged item to the target's index in that
                // group.
                if (draggingItem.Category == targetDragItem.Category)//同一个分组内排序
                {
                    var sourceIndex = -1;
                    var targetIndex = -1;
                    foreach (var child in rootVm.ChildItems)
                    {
                        if (child.NodeName != targetDragItem.Category)
                        {
                            continue;
                        }
                        sourceIndex = child.ChildItems.IndexOf(draggingItem);
                        targetIndex = child.ChildItems.IndexOf(targetDragItem);
                        if (sourceIndex != -1 && targetIndex != -1)
                        {
                            child.ChildItems.Move(sourceIndex, targetIndex);
                        }
                        break;
                    }
                }
                else//跨分组拖动
                {
                    // Across categories, the item leaves its old group and is inserted at the
                    // target's index in the new group, which pushes the target down by one.
                    foreach (var child in rootVm.ChildItems)
                    {
                        if (child.NodeName != draggingItem.Category)
                        {
                            continue;
                        }
                        child.ChildItems.Remove(draggingItem);
                        break;
                    }
                    foreach (var real in rootVm.ChildItems)
                    {
                        if (real.NodeName != targetDragItem.Category)
                        {
                            continue;
                        }
                        var toIndex = real.ChildItems.IndexOf(targetDragItem);
                        if (toIndex != -1 && toIndex < real.ChildItems.Count)
                        {
                            draggingItem.Category = targetDragItem.Category;
                            real.ChildItems.Insert(toIndex, draggingItem);
                            break;
                        }
                    }
                    IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(draggingItem.IndicatorId, out var indicatorModel);
                    if (indicatorModel != null && indicatorModel.Category != draggingItem.Category)
                    {
                        indicatorModel.Category = draggingItem.Category;
                        LoadCurrentGroup(draggingItem, true);
                        var updateSaveResult = await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel, false);
                        await AfterSaveIndicatorAsync(indicatorModel, updateSaveResult, false);
                    }
                }
            }
        }

        /// <summary>
        /// Checks only the element's own DataContext; ancestors are not searched. The result is
        /// null for non-FrameworkElement input or another DataContext type.
        /// </summary>
        private LeftTreeViewItemViewModel? GetNearestContainer(Object uIElement)
        {
            return (uIElement as FrameworkElement)?.DataContext as LeftTreeViewItemViewModel;
        }

        /// <summary>
        /// Swaps a cell to its editing template by hand. It climbs the visual tree from the cell
        /// content until it reaches the element whose type name is DataGridCell, and the column
        /// must be a DataGridTemplateColumn.
        /// </summary>
        private void ShowCellsEditingTemplate(DataGridRow row, DataGridColumn column)
        {
            if (column == null)
            {
                return;
            }
            var presenter = VisualTreeHelper.GetParent(column.GetCellContent(row));
            while (presenter.GetType().Name != "DataGridCell")
            {
                presenter = VisualTreeHelper.GetParent(presenter);
            }

            if (((DataGridTemplateColumn)column).CellEditingTemplate != null)
            {
                var cell = (DataGridCell)presenter;

                cell.Content = ((DataGridTemplateColumn)column).CellEditingTemplate.LoadContent();

                var result = cell.Content;

                if (result is TextBox tb)
                {
                    // Focus and select-all are deferred to ApplicationIdle, so they run after the
                    // new content has been laid out and can accept focus.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tb), tb);
                        tb.SelectAll();
                    }), DispatcherPriority.ApplicationIdle);
                }
            }

        }

        /// <summary>
        /// Restores a cell's display template by the same climb. The column must be a
        /// DataGridTemplateColumn.
        /// </summary>
        private void ShowCellsNormalTemplate(DataGridRow row, DataGridColumn column)
        {
            var presenter = VisualTreeHelper.GetParent(column.GetCellContent(row));
            while (presenter.GetType().Name != "DataGridCell")
            {
                presenter = VisualTreeHelper.GetParent(presenter);
            }
            ((DataGridCell)presenter).Content = ((DataGridTemplateColumn)column).CellTemplate.LoadContent();
        }

        /// <summary>
        /// Marks the current item as changed and records its id in _tempCache.
        /// OpenNewDragTabItemAsync then skips the draft prompt for that id and reloads its source
        /// with a null model.
        /// </summary>
        private void UpdateCurrentParams()
        {
            if (!TryGetCurrentViewModel(out var viewModel))
            {
                return;
            }
            viewModel.SourceCodeHasChanged = true;
            if (!_tempCache.Contains(viewModel.IndicatorId))
            {
                _tempCache.Add(viewModel.IndicatorId);
            }
        }

        /// <summary>
        /// Returns false silently when nothing is selected, and with a warning tip when the item is
        /// read-only.
        /// </summary>
        private bool HaveAccess()
        {
            if (!TryGetCurrentViewModel(out var viewModel))
            {
                return false;
            }
            if (viewModel.IsReadOnly)
            {
                MessageTipWindowShow.GlobalTipShow("只读状态，无法编辑", TipIconKeys.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the part of the function's display name before its first space. For example,
        /// "MA(X,N) moving average" inserts "MA(X,N)".
        /// </summary>
        private void InsertFuncToEditor(FuncLibViewModel? currentItem)
        {
            try
            {
                if (currentItem == null)
                {
                    return;
                }
                if (currentItem.IsFolder)
                {
                    return;
                }
                if (!HaveAccess())
                {
                    return;
                }
                if (string.IsNullOrEmpty(currentItem.DisplayName))
                {
                    return;
                }
                var array = currentItem.DisplayName.Split(' ');
                if (array.Length == 0)
                {
                    return;
                }
                var newStr = array[0];

                var index = _currentFormulaEditor.SelectionStart;

                // If the editor still holds only the default template, that template is cleared
                // first and insertion starts at 0.
                if (_currentFormulaEditor.Text.Trim() == IndicatorFileHelper.DefaultSource)
                {
                    _currentFormulaEditor.Text = string.Empty;
                    index = 0;
                }

                // A caret at 0 appends the text at the end. Otherwise the text goes in at the
                // caret: "ABC" with the caret at 1 and "MA" gives "AMABC", with the caret moved to
                // 3.
                if (index == 0)
                {
                    var lastIndex = _currentFormulaEditor.Text.Length;
                    var insertStr = newStr;
                    _currentFormulaEditor.Text = _currentFormulaEditor.Text.Insert(lastIndex, insertStr);
                    _currentFormulaEditor.SelectionStart = lastIndex + insertStr.Length;
                }
                else
                {
                    _currentFormulaEditor.Text = _currentFormulaEditor.Text.Insert(index, newStr);
                    _currentFormulaEditor.SelectionStart = index + newStr.Length;
                }
                // Focus returns to the editor after the insertion. Errors are logged, never
                // thrown.
                SetFocus(_currentFormulaEditor);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "InsertFuncToEditor.MyLanguageEditor");
            }
        }

        private void InsertColorToEditor(string? colorStr)
        {
            try
            {
                // Null or empty input inserts nothing. The caret is left just after the inserted
                // color text.
                if (string.IsNullOrEmpty(colorStr))
                {
                    return;
                }
                // The position is the one recorded at the last mouse-up, not the current
                // selection. If the default template is cleared, the text is inserted at the
                // start.
                var index = _lastMouseUpSelectionIndex;

                if (_currentFormulaEditor.Text.Trim() == IndicatorFileHelper.DefaultSource)
                {
                    _currentFormulaEditor.Text = string.Empty;
                    index = 0;
                }

                _currentFormulaEditor.Text = _currentFormulaEditor.Text.Insert(index, colorStr);
                _currentFormulaEditor.SelectionStart = index + colorStr.Length;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "InsertColorToEditor.MyLanguageEditor");
            }
        }

        private void InsertIconToEditor(string? iconStr)
        {
            try
            {
                // Null or empty input is ignored. With "ABC", the caret at 2 and "X", the result
                // is "ABXC" with the caret at 3.
                if (string.IsNullOrEmpty(iconStr))
                {
                    return;
                }
                // Uses the caret position taken before any clearing. If the default source is
                // cleared, the text is inserted at the start.
                var index = _currentFormulaEditor.SelectionStart;

                if (_currentFormulaEditor.Text.Trim() == IndicatorFileHelper.DefaultSource)
                {
                    _currentFormulaEditor.Text = string.Empty;
                    index = 0;
                }

                _currentFormulaEditor.Text = _currentFormulaEditor.Text.Insert(index, iconStr);
                _currentFormulaEditor.SelectionStart = index + iconStr.Length;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "InsertIconToEditor.MyLanguageEditor");
            }
        }

        /// <summary>
        /// The counter is incremented before formatting, so each call yields a new suffix. With the
        /// counter at 2, the result ends in 3.
        /// </summary>
        private string GetNextNewIndicatorName()
        {
            return $"{DefaultNewIndicatorName}{++_lastNewIndicatorIndex}";
        }

        /// <summary>
        /// Focus is set at ApplicationIdle, so it runs after pending layout and text updates rather
        /// than during them.
        /// </summary>
        private void SetFocus(UIElement element)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(element), element);
            }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Returns false only when an item is selected and the validator reports an invalid
        /// descendant of the sender. With no selection it returns true.
        /// </summary>
        private bool IsValidationSuccess(object sender, RoutedEventArgs? e, bool isNeedFocusTarget)
        {
            var msg = string.Empty;
            if (TryGetCurrentViewModel(out _) && !ValidatorHelper.TryGetIsValid(sender as DependencyObject, out var obj, ref msg))
            {
                //focus on the invalid TextBox
                if (isNeedFocusTarget)
                {
                    // A tip and refocus happen only for an invalid TextBox, and a default message
                    // is used when the validator gives none.
                    if (obj is TextBox tb)
                    {
                        if (string.IsNullOrEmpty(msg))
                        {
                            msg = "名称或参数名不能包含特殊字符";
                        }
                        MessageTipWindowShow.GlobalTipShow(msg,TipIconKeys.Warning);
                        SetFocus(tb);
                    }
                }
                // Marking the event handled stops it from routing further, so the action that
                // triggered it does not continue.
                if (e != null)
                {
                    e.Handled = true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 让指定的DependencyObject在指定的时间内自动消失
        /// </summary>
        /// <param name="element"></param>
        /// <param name="disappearMillSecond"></param>
        private void AutoDisappear(UIElement element, int disappearMillSecond)
        {
            // Shows the element at once, then hides it after the delay on the UI thread, because
            // Visibility may only be changed there. Each call schedules its own hide, so an
            // earlier call can hide an element that a later call showed.
            element.Visibility = Visibility.Visible;
            Task.Run(async () =>
            {
                await Task.Delay(disappearMillSecond);
                Dispatcher.Invoke(() =>
                {
                    element.Visibility = Visibility.Collapsed;
                });
            });
        }
        #endregion

        #region 数据处理
        /// <summary>
        /// Builds a model for a new tree item with an id requested from the server. PositionPeriod
        /// is 1 for main-chart indicators and 0 otherwise. The caller must copy the id back to the
        /// view model.
        /// </summary>
        private async Task<IndicatorModel> CreateNewIndicatorModelAsync(LeftTreeViewItemViewModel viewModel)
        {
            var newModel = new IndicatorModel
            {
                Name = viewModel.NodeName,
                IsMain = viewModel.IsMainIndicator,
                Category = viewModel.Category,
                IsDraft = viewModel.IsDraft,
                AttachedType = 0,
                IsCloudSync = viewModel.IsCloudSync,
                IndicatorId = await IndicatorRequestHelper.RequestSingleIndicatorIdAsync(),
                PositionPeriod = viewModel.IsMainIndicator ? 1 : 0
            };
            // With no server id, a temporary id is formed from TempIndicatorId plus the name, and
            // cloud sync is switched off on both the model and the view model.
            if (string.IsNullOrEmpty(newModel.IndicatorId))
            {
                newModel.IndicatorId = IndicatorConfig.TempIndicatorId + newModel.Name;
                viewModel.IsCloudSync = 0;
                newModel.IsCloudSync = 0;
            }

            // Cloud ids are pre-marked as already prompted, and every new id goes into
            // _newAddedIndicator. Either way, a new indicator never gets the draft prompt.
            if (newModel.IsCloudSync == 1 && !_hadShownDraftWindowList.Contains(newModel.IndicatorId))
            {
                _hadShownDraftWindowList.Add(newModel.IndicatorId);
            }

            if (!_newAddedIndicator.Contains(newModel.IndicatorId))
            {
                _newAddedIndicator.Add(newModel.IndicatorId);
            }

            return newModel;
        }

        /// <summary>
        /// Creates a user-defined sub-chart indicator, places it under the named category and opens
        /// it. Returns false after logging any exception.
        /// </summary>
        private async Task<bool> TryCreateNewIndicatorAsync(string categoryName, string indicatorName)
        {
            try
            {
                var indicatorViewModel = new LeftTreeViewItemViewModel(indicatorName, false, IndicatorCloudEnum.IndicatorTypeEnum.UserDefine.GetDescription(), false, indicatorName)
                {
                    Category = categoryName,
                    IsDraft = true,
                    IsCloudSync = 1
                };
                //添加到左边这棵树的底下指标树
                foreach (var child in _leftBottomRootVM.ChildItems[0].ChildItems)
                {
                    if (child.NodeName != categoryName)
                    {
                        continue;
                    }
                    child.ChildItems.Add(indicatorViewModel);
                    break;
                }
                var indicatorModel = await CreateNewIndicatorModelAsync(indicatorViewModel);
                indicatorViewModel.IndicatorId = indicatorModel.IndicatorId;
                // The model is registered in the dictionary and the cache before opening, because
                // OpenNewDragTabItemAsync returns early for ids it cannot find.
                IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic[indicatorViewModel.IndicatorId] = indicatorModel;
                IndicatorConfig.AddIndicatorToCache(indicatorModel);
                await OpenNewDragTabItemAsync(indicatorViewModel);
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "TryCreateNewIndicator.MyLanguageEditor");
            }
            return false;
        }

        /// <summary>
        /// Copies an indicator into a new user-defined one. Display fields come from the source
        /// tree item, and model fields come from a shallow copy of the source model.
        /// </summary>
        private async Task<bool> TryCopyToNewIndicatorAsync(string categoryName, string indicatorName, LeftTreeViewItemViewModel leftTreeViewItemViewModel)
        {
            try
            {
                var indicatorViewModel = new LeftTreeViewItemViewModel(indicatorName, leftTreeViewItemViewModel.IsMainIndicator, IndicatorCloudEnum.IndicatorTypeEnum.UserDefine.GetDescription(), false, string.Empty)
                {
                    Category = categoryName,
                    IsDraft = true,
                    Description = leftTreeViewItemViewModel.Description,
                    SourceCode = leftTreeViewItemViewModel.SourceCode,
                    AttachedType = leftTreeViewItemViewModel.AttachedType,
                    IsAddedToChart = leftTreeViewItemViewModel.IsAddedToChart,
                    ExtraYAxisValue1 = leftTreeViewItemViewModel.ExtraYAxisValue1,
                    ExtraYAxisValue2 = leftTreeViewItemViewModel.ExtraYAxisValue2,
                    ExtraYAxisValue3 = leftTreeViewItemViewModel.ExtraYAxisValue3,
                    ExtraYAxisValue4 = leftTreeViewItemViewModel.ExtraYAxisValue4,
                    Digit = leftTreeViewItemViewModel.Digit,
                    IsCloudSync = 1
                };
                indicatorViewModel.InitOtherData(categoryName, false, leftTreeViewItemViewModel.Digit, leftTreeViewItemViewModel.SourceCode, leftTreeViewItemViewModel.IndicatorKey, leftTreeViewItemViewModel.AttachedType);
                //添加到左边这棵树的底下指标树
                foreach (var child in _leftBottomRootVM.ChildItems[0].ChildItems)
                {
                    if (child.NodeName != categoryName)
                    {
                        continue;
                    }
                    child.ChildItems.Add(indicatorViewModel);
                    break;
                }
                var indicatorModel = IndicatorConfig.GetIndicatorModelById(leftTreeViewItemViewModel.IndicatorId);
                // The copy keeps the source's settings but becomes a writable user indicator with
                // version 0, under the new name and category.
                var newModel = indicatorModel.ShallowCopy();
                newModel.Name = indicatorName;
                newModel.Category = categoryName;
                newModel.IndicatorType = IndicatorCloudEnum.IndicatorTypeEnum.UserDefine.GetDescription();
                newModel.IsReadonly = false;
                newModel.Version = 0;
                var indicatorId = await IndicatorRequestHelper.RequestSingleIndicatorIdAsync();
                // Without a server id, the same TempIndicatorId-plus-name fallback is applied to
                // both the view model and the model.
                if (!string.IsNullOrEmpty(indicatorId))
                {
                    indicatorViewModel.IndicatorId = indicatorId;
                    newModel.IndicatorId = indicatorId;
                }
                else
                {
                    indicatorViewModel.IndicatorId = IndicatorConfig.TempIndicatorId + indicatorViewModel.NodeName;
                    newModel.IndicatorId = IndicatorConfig.TempIndicatorId + indicatorViewModel.NodeName;
                }
                //处理自定义指标部分
                await IndicatorParameterManager.Instance.CopyLineInfoListAsync(leftTreeViewItemViewModel.IndicatorId, newModel.IndicatorId);
                IndicatorConfig.AddIndicatorToCache(newModel);
                await OpenNewDragTabItemAsync(indicatorViewModel);
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "TryCopyToNewIndicator.MyLanguageEditor");
            }
            return false;
        }

        /// <summary>
        /// Maps a stored model to a tree item. The attached type is 1 when the model's AttachedType
        /// is 1, 2 for other sub-chart indicators and 0 for main ones. For example, IsMain false
        /// with AttachedType 0 gives 2.
        /// </summary>
        private static LeftTreeViewItemViewModel CreateViewModelByIndicatorModel(IndicatorModel indicatorModel)
        {
            var viewModel = new LeftTreeViewItemViewModel(indicatorModel.Name, indicatorModel.IsMain, indicatorModel.IndicatorType, false, indicatorModel.IndicatorId);
            if (indicatorModel != null)
            {
                var attachedType = 0;
                if (indicatorModel.AttachedType == 1)
                {
                    attachedType = 1;
                }
                else if (!indicatorModel.IsMain)
                {
                    attachedType = 2;
                }
                viewModel.IsDraft = indicatorModel.IsDraft;
                viewModel.IsCloudSync = indicatorModel.IsCloudSync;
                viewModel.SourceCodeHasChanged = false;
                viewModel.Description = indicatorModel.Description;
                viewModel.IsUploadToSquare = indicatorModel.IsUploadedToSquare;
                viewModel.IndicatorVersion = indicatorModel.Version;
                viewModel.IsShowBacktestingIcon = indicatorModel.IsBacktesting;
                viewModel.NoticeVMCollection.Clear();
                viewModel.NoticeVMCollection.AddRange(ConvertNoticeListToVMList(indicatorModel.NoticeFunctions));
                // An empty category falls back to DefaultGroupName.
                var category = string.IsNullOrEmpty(indicatorModel.Category) ? DefaultGroupName : indicatorModel.Category;
                // System and encrypted indicators become unmodifiable and read-only, and show
                // NoSourceCodeStr in place of their source.
                if (IndicatorConfig.IsSystemIndicator(indicatorModel.IndicatorType) || indicatorModel.SourceCodeEncrypt)
                {
                    viewModel.IsCanModify = false;
                    viewModel.InitOtherData(category, true, indicatorModel.Digit, IndicatorConfig.NoSourceCodeStr, indicatorModel.IndicatorKey, attachedType);
                }
                else
                {
                    viewModel.InitOtherData(category, indicatorModel.IsReadonly, indicatorModel.Digit, indicatorModel.SourceCode, indicatorModel.IndicatorKey, attachedType);
                }
            }
            return viewModel;
        }
        #endregion
    }
}
