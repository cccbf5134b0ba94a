/*
 * Handles startup prompts, input checks, notice lists and tree-menu actions for an indicator
 * formula editor. On load, MyLanguageEditor_Loaded clears two caches, awaits the optional bulk
 * upload of local custom indicators, then places a one-time tip beside a tree item and sets the
 * guide markers. The upload loop gets permanent ids where needed and saves each indicator. It
 * holds back the moves between the local and cloud cache sets until every save has finished, then
 * reports counts for each kind of failure. The tree menu handlers create, delete and rename
 * indicators or groups, keeping the tabs, the top collection, IndicatorConfig's dictionary and its
 * temp category set in step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Sdk.Helper;
using Weldalio.Api.Quotes;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk.Indicator;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Indentation.CSharp;
using Jalsavan.Sdk;
using Window = System.Windows.Window;
using Weldalio.Sdk.IndicatorCloudModel;
using IndicatorTypeEnum = Weldalio.Sdk.IndicatorCloudEnum.IndicatorTypeEnum;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using IndicatorHelper = Weldalio.Sdk.Indicator.IndicatorHelper;
namespace Weldalio.CompositeControl
{
    public partial class MyLanguageEditor : Border, IFuncEditor
    {

        /// <summary>
        /// Offers a one-time upload of every non-draft local custom indicator to the cloud, then
        /// shows a second dialog with the outcome.
        /// </summary>
        private static async Task CheckIfNeedUploadTipAsync()
        {
            var localList = IndicatorConfig.GetAllLocalIndicator();
            // Drafts are left out here and counted later through programErrorCount, so they appear
            // in the report as failed compiles without any upload attempt.
            var uploadList = localList.Where(p => !p.IsDraft).ToList();
            // The comparison is exact, so a missing value or "True" skips the prompt; the setting
            // is still cleared at the end of the method.
            if (uploadList.Count > 0 && personal_center.instance.GetValue("function_set/indicator/UploadSelfIndicatorTip") == "true")
            {
                DialogWindowViewModel dialogWindowViewModel;
                // The count of all local indicators, drafts included, picks the wording: above 500
                // the text warns that some uploads may fail.
                if (localList.Count <= 500)
                {
                    dialogWindowViewModel = new DialogWindowViewModel()
                    {
                        Title = "本地指标上传",
                        ContentText = "目前已支持自编指标云端同步，检测到您有本地自编指标，是否将全部本地指标上传云端？",
                        RightButtonText = "取消",
                        LeftButtonText = "全部上传云端",
                    };
                }
                else
                {
                    dialogWindowViewModel = new DialogWindowViewModel()
                    {
                        Title = "本地指标上传",
                        ContentText = "目前已支持自编指标云端同步，云端最大存储500个指标，同步可能有部分指标上传失败，是否将部分本地指标上传云端？",
                        RightButtonText = "取消",
                        LeftButtonText = "上传云端",
                    };
                }

                var dialogWindow = new DialogWindow(DialogWindowType.ShowContent, dialogWindowViewModel);
                var dialogResult = dialogWindow.ShowDialog();
                // Only the left button starts the upload; any other result falls through to
                // clearing the setting.
                if (dialogResult.Equals(StandardDialogResult.LeftButtonDown))
                {
                    MessageTipWindowShow.GlobalTipShow("上传中，请不要进行其他操作",
                        "GeometryGroup.Warning",
                        null,
                        TipShowPosEnum.ShowOnEditor);
                    // Cache moves are gathered in these two lists and applied after the loop, so
                    // the local and cloud sets change only once every save has returned.
                    List<IndicatorModel> delayChangeToCloudCacheList = new();
                    List<IndicatorModel> delayChangeToLocalCacheList = new();
                    int localIndicatorCount = localList.Count;
                    int nameRepeatCount = 0;
                    int idRequestCount = 0;
                    int overLimitCount = 0;
                    int otherRequestCount = 0;
                    // Example: 12 local indicators with 2 drafts give 10 upload attempts and a
                    // programErrorCount of 2.
                    int programErrorCount = localList.Count - uploadList.Count;
                    foreach (IndicatorModel indicatorModel in uploadList)
                    {
                        //若时临时Id的话，则需要申请一个专属Id
                        IndicatorModel delayDeleteModel = indicatorModel.ShallowCopy();
                        // delayDeleteModel, the shallow copy taken above, keeps the original id so
                        // the old local entry can still be found and deleted after the id changes
                        // or the indicator moves to the cloud.
                        try
                        {
                            // Only ids with the temporary prefix need a permanent id; other
                            // indicators go straight to saving.
                            if (indicatorModel.IndicatorId.StartsWith(IndicatorConfig.TempIndicatorId))
                            {
                                var indicatorId = await IndicatorRequestHelper.RequestSingleIndicatorIdAsync();
                                if (!string.IsNullOrEmpty(indicatorId))
                                {
                                    // The parameter store, the cache and the model are renamed
                                    // together, so later lookups by the new id find the same
                                    // parameters.
                                    IndicatorParameterManager.Instance.ChangeIndicatorParamId(indicatorModel.IndicatorId, indicatorId);
                                    IndicatorConfig.ChangeIndicatorCacheId(indicatorModel.IndicatorId, indicatorId);
                                    indicatorModel.IndicatorId = indicatorId;
                                }
                                else
                                {
                                    // An empty id skips this indicator entirely: nothing is saved,
                                    // deleted or moved, and it stays local under its temporary id.
                                    idRequestCount++;
                                    continue;
                                }
                            }
                            delayChangeToCloudCacheList.Add(indicatorModel);
                            // The flag is set before the save, and the check after the save uses
                            // it to tell an attempted cloud upload apart from one that already
                            // failed in this block.
                            indicatorModel.IsCloudSync = 1;
                        }
                        catch (Exception e)
                        {
                            // An exception in the id step marks the model as local; it is still
                            // saved below, now with IsCloudSync 0.
                            indicatorModel.IsCloudSync = 0;
                            delayChangeToLocalCacheList.Add(indicatorModel);
                            APMLogger.AddQuoteExceptionAndLocal(e, "CheckIfNeedUploadTip.MyLanguageEditor");
                        }
                        // This save runs for both outcomes of the try block, but its response is
                        // only inspected when IsCloudSync is still 1.
                        IndicatorCommonResponseModel indicatorCommonResponse = await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel, false);
                        if (indicatorModel.IsCloudSync.Equals(1))
                        {
                            // A null response counts as a failure; a status code of 0 is the only
                            // success.
                            if (indicatorCommonResponse == null || indicatorCommonResponse.StatusCode != 0)
                            {
                                // The two specific codes feed their own counters; every other
                                // non-zero code, and a null response, goes to otherRequestCount.
                                if (indicatorCommonResponse?.StatusCode == -2004)
                                {
                                    overLimitCount++;
                                }
                                else if (indicatorCommonResponse?.StatusCode == -2006)
                                {
                                    nameRepeatCount++;
                                }
                                else
                                {
                                    otherRequestCount++;
                                }
                                // On failure the model is set back to local, moved from the cloud
                                // list to the local list if needed, and saved again so the stored
                                // copy carries IsCloudSync 0.
                                indicatorModel.IsCloudSync = 0;
                                if (!delayChangeToLocalCacheList.Contains(indicatorModel))
                                {
                                    delayChangeToLocalCacheList.Add(indicatorModel);
                                }
                                if (delayChangeToCloudCacheList.Contains(indicatorModel))
                                {
                                    delayChangeToCloudCacheList.Remove(indicatorModel);
                                }
                                await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel, false);
                            }
                            else
                            {
                                // On success the local entry under the original id is deleted,
                                // since the indicator is now held in the cloud.
                                IndicatorFileHelper.TryDeleteLocalCustomIndicatorModel(delayDeleteModel);
                            }
                        }
                        else
                        {
                            if (indicatorModel.IsCloudSync.Equals(0))
                            {
                                // When the exception came after the id had already changed, the
                                // entry under the old id is removed so the indicator is not kept
                                // twice; with an unchanged id nothing is deleted.
                                if (!indicatorModel.IndicatorId.Equals(delayDeleteModel.IndicatorId))
                                {
                                    IndicatorFileHelper.TryDeleteLocalCustomIndicatorModel(delayDeleteModel);
                                }
                            }
                        }
                    }
                    // The held-back cache moves are applied here: successful uploads go to the
                    // cloud set and failed ones to the local set.
                    foreach (IndicatorModel indicatorModel in delayChangeToCloudCacheList)
                    {
                        IndicatorConfig.MoveLocalIndicatorToCloud(indicatorModel.IndicatorId);
                    }
                    foreach (IndicatorModel indicatorModel in delayChangeToLocalCacheList)
                    {
                        IndicatorConfig.MoveCloudIndicatorToLocal(indicatorModel.IndicatorId, indicatorModel.IndicatorId);
                    }
                    // Only non-zero counters add a phrase, each ending in a comma that runs into
                    // the rest of the sentence. Example: 1 name clash and 2 drafts give "1 name
                    // repeated, 2 failed to compile," between the success count and the closing
                    // note.
                    StringBuilder stringBuilder = new StringBuilder();
                    if (nameRepeatCount > 0)
                    {
                        stringBuilder.Append($"{nameRepeatCount}个名称重复，");
                    }
                    if (idRequestCount > 0)
                    {
                        stringBuilder.Append($"{idRequestCount}个申请专属ID失败，");
                    }
                    if (overLimitCount > 0)
                    {
                        stringBuilder.Append($"{overLimitCount}个数量超过上限，");
                    }
                    if (programErrorCount > 0)
                    {
                        stringBuilder.Append($"{programErrorCount}个编译未通过，");
                    }
                    if (otherRequestCount > 0)
                    {
                        stringBuilder.Append($"{otherRequestCount}个请求失败，");
                    }
                    // The reported success count is the length of delayChangeToCloudCacheList,
                    // which by now holds only indicators whose save returned status 0.
                    dialogWindowViewModel = new DialogWindowViewModel()
                    {
                        Title = "指标上传状态",
                        ContentText = $"共有本地指标{localIndicatorCount}个，成功上传{delayChangeToCloudCacheList.Count}个，{stringBuilder.ToString()}上传失败指标已自动转为本地指标，稍后可手动上传",
                        RightButtonText = "",
                        LeftButtonText = "确认",
                    };
                    var dialogWindow2 = new DialogWindow(DialogWindowType.ShowContent, dialogWindowViewModel);
                    dialogWindow2.ShowDialog();
                }
            }
            #region 清除弹窗提示设置
            // Written on every run, whether or not the prompt appeared or the user cancelled, so a
            // later call shows no prompt while the value stays "false".
            personal_center.instance.SetValue("function_set/indicator/UploadSelfIndicatorTip", "false");
            #endregion
        }
        /// <summary>
        /// Builds the horizontal notice line with a clickable "learn more" link and wraps it in a
        /// HornTipContainer, returned as the Grid that CreateTopTip inserts into the layout.
        /// </summary>
        private Grid GetIndicatorNameChangedTipStackPanel()
        {
            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var noticeText = new TextBlock { Text = "已将您修改过的系统指标生成为自编指标" };
            noticeText.SetForegroundKey(BrushKeys.Gray9);
            noticeText.SetFontSizeKey(FontKeys.Small);
            var learnMoreText = new TextBlock
            {
                Text = "了解详情",
                Cursor = Cursors.Hand,
                TextDecorations = TextDecorations.Underline,
                Margin = new Thickness(8, 0, 0, 0)
            };
            learnMoreText.SetFontSizeKey(FontKeys.Small);
            learnMoreText.SetForegroundKey(BrushKeys.Blue7);
            // Clicking the link both hides the tip and opens the explanation page.
            learnMoreText.MouseDown += TbLearnMore_MouseDown;
            stackPanel.Children.Add(noticeText);
            stackPanel.Children.Add(learnMoreText);
            return new HornTipContainer(stackPanel, 320, new Thickness(-6, 14, 0, 0));
        }

        /// <summary>
        /// Does nothing when the tip was never created.
        /// </summary>
        private void TbLearnMore_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_tipSelfIndicatorNameChange != null)
            {
                _tipSelfIndicatorNameChange.Visibility = Visibility.Hidden;

                // ShowTipMessage shows the tip only for the exact value "true", so this stored
                // "False" keeps it hidden in later sessions.
                personal_center.instance.SetValue("function_set/indicator/SelfIndicatorChangeNameTip", "False");
                // The window and its browser are kept in fields so WebWindow_Closed can release
                // the browser and drop both references.
                _webWindow = new WeldalioWindow();
                _webWindow.EnableEscapeQuit();
                _cefWinform = new CefWPFBrowser(DispatchType.WeldalioCef,
                    DispatchType.CefExternal)
                {
                    Url = HttpManager.GetReplaceUrl(UrlType.SelfIndicatorNameChangeTip),
                    Background = Brushes.White,
                    ParentWindow = _webWindow,
                };
                _webWindow.Content = _cefWinform;
                _webWindow.Height = 400;
                _webWindow.Width = 700;
                _webWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // With the main window as Owner, CenterOwner centres the 700 by 400 window over
                // it.
                _webWindow.Owner = Application.Current.MainWindow;
                _webWindow.Closed += WebWindow_Closed;
                _webWindow.Show();
            }
        }

        /// <summary>
        /// Releases the embedded browser when its host window closes; the null-conditional call
        /// covers the case where the field is already null.
        /// </summary>
        private void WebWindow_Closed(object? sender, EventArgs e)
        {
            _cefWinform?.CefDisposed();
            _cefWinform = null;
            _webWindow = null;
        }
        /// <summary>
        /// Places the one-time rename tip next to the tree item of _firstChangeNameTipViewModel, or
        /// leaves it hidden when that model is null or no generated item is found.
        /// </summary>
        private void ShowTipMessage()
        {
            if (personal_center.instance.GetValue("function_set/indicator/SelfIndicatorChangeNameTip") == "true")
            {
                if (_firstChangeNameTipViewModel == null)
                {
                    return;
                }
                // CreateTopTip fills the field only on the first call, so repeated calls reuse the
                // same tip.
                CreateTopTip(ref _tipSelfIndicatorNameChange, GetIndicatorNameChangedTipStackPanel);
                // Runs at ApplicationIdle so the tree views have generated their item containers
                // before they are queried; items without a container return null and leave y at 0.
                Dispatcher.BeginInvoke(() =>
                {
                    _tipSelfIndicatorNameChange.Visibility = Visibility.Visible;
                    int index = -1;
                    double y = 0;

                    //优先在"我的指标选中"
                    int parentIndex = 0;
                    // The top tree is searched first, two levels deep.
                    foreach (LeftTreeViewItemViewModel topVM in _leftTopRootVM.ChildItems)
                    {
                        foreach (var childVM in topVM.ChildItems)
                        {
                            if (_firstChangeNameTipViewModel.IndicatorId == childVM.IndicatorId)
                            {
                                // parentIndex follows topVM's position, so ChildItems[parentIndex]
                                // is topVM itself and index is the child's position within it.
                                index = _leftTopRootVM.ChildItems[parentIndex].ChildItems.IndexOf(childVM);
                                // Gets the group's container, then the child's container by index;
                                // a collapsed or not yet generated group yields null, and the
                                // match is ignored.
                                var item = (LeftTopTreeView.ItemContainerGenerator.ContainerFromItem(topVM) as TreeViewItem)?.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
                                if (item != null)
                                {
                                    // The item's top-left corner, in IndicatorWindowGridContainer
                                    // coordinates, gives the tip's height; a later match
                                    // overwrites an earlier one.
                                    Point point = item.TranslatePoint(new Point(0, 0), IndicatorWindowGridContainer);
                                    y = point.Y;
                                }
                            }
                        }
                        parentIndex++;
                    }
                    // A y of 0 stands for "not found", so the bottom tree, which nests one level
                    // deeper, is searched only when the top tree gave no position.
                    if (y == 0)
                    {
                        //在以分类展示中
                        parentIndex = 0;
                        foreach (LeftTreeViewItemViewModel bottomVM in _leftBottomRootVM.ChildItems)
                        {
                            // parentIndex2 follows level1VM's position within bottomVM, as
                            // parentIndex does one level up.
                            int parentIndex2 = 0;
                            foreach (var level1VM in bottomVM.ChildItems)
                            {

                                foreach (var level2VM in level1VM.ChildItems)
                                {
                                    if (_firstChangeNameTipViewModel.IndicatorId == level2VM.IndicatorId)
                                    {
                                        index = _leftBottomRootVM.ChildItems[parentIndex].ChildItems[parentIndex2].ChildItems.IndexOf(level2VM);
                                        var container = LeftBottomTreeView.ItemContainerGenerator.ContainerFromItem(bottomVM) as TreeViewItem;
                                        var container2 = (container?.ItemContainerGenerator.ContainerFromItem(level1VM)) as TreeViewItem;
                                        if (index >= 0)
                                        {
                                            var item = (container2?.ItemContainerGenerator.ContainerFromIndex(index)) as TreeViewItem;

                                            if (item != null)
                                            {
                                                Point point = item.TranslatePoint(new Point(0, 0), IndicatorWindowGridContainer);
                                                y = point.Y;
                                            }
                                        }
                                    }
                                }
                                parentIndex2++;
                            }
                            parentIndex++;
                        }
                    }
                    // An item whose top edge sits exactly at 0 is treated like no match, and the
                    // tip stays hidden.
                    if (y == 0)
                    {
                        _tipSelfIndicatorNameChange.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // The tip sits to the right of the top dock panel, 15 units above the
                        // item's top. Example: a panel width of 240 and a y of 180 give the margin
                        // (240, 165, 0, 0).
                        _tipSelfIndicatorNameChange.Margin = new Thickness(LeftTopDockPanel.ActualWidth, y - 15, 0, 0);
                    }
                }, DispatcherPriority.ApplicationIdle);
            }

        }

        /// <summary>
        /// Creates the tip lazily through func and stores it in the caller's field through ref;
        /// nothing happens when the field is already set or the container does not exist yet.
        /// </summary>
        private void CreateTopTip(ref Grid grid, Func<Grid> func)
        {
            if (grid == null && IndicatorWindowGridContainer != null)
            {
                grid = func.Invoke();
                // Starts hidden, and the caller decides when to show it.
                grid.Visibility = Visibility.Hidden;
                IndicatorWindowGridContainer.AddChild(grid, 0, 3);
                // The highest z-index keeps the tip above every sibling in the container.
                Panel.SetZIndex(grid, int.MaxValue);
            }
        }

        /// <summary>
        /// name列表转id
        /// </summary>
        /// <param name="nameList"></param>
        /// <param name="allIndicatorList"></param>
        private List<string> TransNameListToIds(List<string> nameList, List<IndicatorModel> allIndicatorList)
        {
            // Maps each name to the id of the first custom indicator whose name equals it, or
            // equals it with SelfIndicatorEndStr appended. Names without a match pass through, so
            // the result keeps the input's order and length. Example: ["A","B"], where only custom
            // "B"+suffix exists with id "x7", gives ["A","x7"]. With either list empty, the input
            // list itself is returned.
            if (nameList.Count < 1 || allIndicatorList.Count < 1)
            {
                return nameList;
            }
            List<string> ids = new();
            foreach (var eachName in nameList)
            {
                // Only models whose type matches the custom-indicator enum description are
                // considered, and List.Find returns the first match.
                var findModel = allIndicatorList.Find(p => p.IndicatorType.Equals(IndicatorTypeEnum.自编指标.GetDescription())
           && (p.Name.Equals(eachName) || p.Name.Equals(eachName + IndicatorConfig.SelfIndicatorEndStr)));
                if (findModel != null)
                {
                    ids.Add(findModel.IndicatorId);
                }
                else
                {
                    ids.Add(eachName);
                }
            }
            return ids;
        }

        /// <summary>
        /// Returns false only when a per-field check names at least one field; if the combined text
        /// fails but every field passes on its own, the method returns true.
        /// </summary>
        private async Task<bool> CheckInputSensiveAsync()
        {
            var paramStr = string.Join(", ", PropertySettingViewModels.Select(p => p.ParamName));
            // The fields are joined without separators for one combined check, so the common case
            // costs a single request.
            var totalNeedCheckStr = formulaProperyNameInput.Text + paramStr + _currentFormulaEditor.Text + formulaDescriptionTbk.Text;
            var checkResult = await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.指标其他, totalNeedCheckStr);
            // The four per-field checks run one after another, and only after the combined check
            // fails, to name the fields that hold flagged words.
            if (!checkResult)
            {
                List<string> sensiveList = new();
                if (!await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.指标名称, formulaProperyNameInput.Text))
                {
                    sensiveList.Add(SecurityCheckAccessEnum.指标名称.GetDescription());
                }
                if (!await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.指标参数, paramStr))
                {
                    sensiveList.Add(SecurityCheckAccessEnum.指标参数.GetDescription());
                }
                if (!await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.指标脚本, _currentFormulaEditor.Text))
                {
                    sensiveList.Add(SecurityCheckAccessEnum.指标脚本.GetDescription());
                }
                if (!await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.指标描述, formulaDescriptionTbk.Text))
                {
                    sensiveList.Add(SecurityCheckAccessEnum.指标描述.GetDescription());
                }
                if (sensiveList.Count > 0)
                {
                    // The names of the flagged fields are listed in one tip shown on the editor.
                    MessageTipWindowShow.GlobalTipShow($"您输入的{string.Join<string>("、", sensiveList)}包含敏感词汇，请调整后再试",
                        "GeometryGroup.Warning", null, TipShowPosEnum.ShowOnEditor);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the notice list for a tree item from the current editor text and the item's
        /// day-period parameters, attaches the result to the item and binds it to listBoxNotice.
        /// </summary>
        private void RefreshNoticeList(LeftTreeViewItemViewModel viewModel)
        {
            // Clearing first also hides the red dot, so the dot ends up visible only for a
            // non-empty new list.
            ResetNoticeList();
            string paramJson = JsonHelper.SerializeObjectByModel(IndicatorParameterManager.Instance.GetIndicatorParamModels(viewModel.IndicatorId, Periods.day));
            RangeObservableCollection<NoticeViewModel> vmList = ConvertNoticeListToVMList(IndicatorHelper.GetNoticeFunctionModels(_currentFormulaEditor.Text, paramJson));
            viewModel.NoticeVMCollection = vmList;
            listBoxNotice.ItemsSource = viewModel.NoticeVMCollection;
            //刷新公式时变化只以红点提示
            if (viewModel.NoticeVMCollection.Any() && RightTabControl.SelectedIndex != 1)
            {
                // When RightTabControl is already on index 1, the dot stays hidden.
                redPoint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// With no argument the list is unbound; passing a view model binds its stored notices
        /// without recomputing them.
        /// </summary>
        private void ResetNoticeList(LeftTreeViewItemViewModel vm = null)
        {
            listBoxNotice.ItemsSource = vm?.NoticeVMCollection;
            redPoint.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns an empty collection, never null, for a null or empty input.
        /// </summary>
        private static RangeObservableCollection<NoticeViewModel> ConvertNoticeListToVMList(List<NoticeFunctionModel> listNoticeFunction)
        {
            RangeObservableCollection<NoticeViewModel> noticeViewModels = new();
            if (listNoticeFunction == null || !listNoticeFunction.Any())
            {
                return noticeViewModels;
            }
            int index = 0;
            foreach (var eachNoticeFunctionModel in listNoticeFunction)
            {
                // Index counts from 1 in input order, and LineNumber is shifted up by one, so a
                // model line of 0 shows as 1.
                NoticeViewModel eachNoticeVM = new NoticeViewModel()
                {
                    Index = ++index,
                    Id = eachNoticeFunctionModel.Id,
                    Formula = eachNoticeFunctionModel.Formula,
                    Name = eachNoticeFunctionModel.Name,
                    LineNumber = eachNoticeFunctionModel.LineNumber + 1,
                };
                noticeViewModels.Add(eachNoticeVM);
            }
            return noticeViewModels;
        }

        /// <summary>
        /// As an async void handler, it relies on the try block to log any exception from the
        /// awaited steps instead of letting it reach the dispatcher.
        /// </summary>
        private async void MyLanguageEditor_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region 初始化列表刷新
                // Both caches are cleared before anything else, so the steps below start from
                // empty caches.
                _tempCache.Clear();
                _newAddedIndicator.Clear();
                #endregion

                // Awaited first, so the rename tip and the guide markers are set up only after the
                // upload prompt has finished.
                await CheckIfNeedUploadTipAsync();

                ShowTipMessage();

                ShowGuideTips();

                // IsInitFinished is set only when every earlier step succeeded; an exception
                // leaves it unchanged.
                IsInitFinished = true;
                formulaHeaderDragTabControl._headerPanel.JustShowVisiableItem = false;
            }
            catch (Exception exception1)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception1, "MyLanguageEditor.MyLanguageEditor_Loaded");
            }
        }
        /// <summary>
        /// A missing or empty setting counts as "show", so the markers appear until the stored
        /// value is something other than "True".
        /// </summary>
        private void ShowGuideTips()
        {
            var isShow = FuncGuideConfigManager.instance.GetValue("IsShowTradeFunctionTips");
            if (string.IsNullOrEmpty(isShow) || isShow == "True")
            {
                InsertFuncEllipse.Visibility = Visibility.Visible;
                FuncLibEllipse.Visibility = Visibility.Visible;
            }
            else
            {
                InsertFuncEllipse.Visibility = Visibility.Hidden;
                FuncLibEllipse.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Takes the tree item view model from either a menu item or an icon; any other sender
        /// passes null to DeleteIndicatorTreeView.
        /// </summary>
        private async void IndicatorDelete_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LeftTreeViewItemViewModel rightClickViewModel = null;
            if (sender is MenuItem menuItem && menuItem.DataContext is LeftTreeViewItemViewModel viewModel)
            {
                rightClickViewModel = viewModel;
            }
            else if (sender is WeldalioIcon weldalioIcon && weldalioIcon.DataContext is LeftTreeViewItemViewModel viewModel2)
            {
                rightClickViewModel = viewModel2;
            }
            await DeleteIndicatorTreeView(rightClickViewModel);
        }

        /// <summary>
        /// Asks for a name with DefaultNewIndicatorName prefilled and creates the indicator in the
        /// clicked item's category; a cancelled dialog creates nothing.
        /// </summary>
        private async void IndicatorNew_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.DataContext is LeftTreeViewItemViewModel viewModel && viewModel != null)
                {
                    MyLanguageRenameViewModel rightClickViewModel = new(string.Empty, DefaultNewIndicatorName, false);
                    var result = GetDialogWindowResult(rightClickViewModel);
                    if (result.HasValue && result.Value)
                    {
                        await TryCreateNewIndicatorAsync(viewModel.Category, rightClickViewModel.CurrentName);
                        // The tracking event is sent only after the creation has been awaited.
                        BratenorControl.SendActionAnywhere(25079, _pageName, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "星海指标", "指标右键", "新建指标");
                    }
                }
            }
        }

        /// <summary>
        /// The async lock serializes group deletions, so a second click waits until the first has
        /// finished updating the trees and dictionaries.
        /// </summary>
        private async void GroupDeleteGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LeftTreeViewItemViewModel groupVM;
            using (await _syncDeleteGroup.LockAsync())
            {
                if (sender is MenuItem menuItem && menuItem.DataContext is LeftTreeViewItemViewModel viewModel && viewModel != null)
                {
                    groupVM = viewModel;
                }
                else
                {
                    groupVM = null;
                }
                if (groupVM != null)
                {
                    // Everything below runs only when DeleteGroupAsync reports success; otherwise
                    // the trees and caches are left as they are.
                    var result = await DeleteGroupAsync(groupVM.NodeName);
                    if (result)
                    {
                        // Each indicator of the group is dropped from the open tabs and from the
                        // top collection before the group node is removed.
                        foreach (LeftTreeViewItemViewModel childVM in groupVM.ChildItems)
                        {
                            DragTabItemViewModels.Remove(childVM);
                            RemoveFromTopCollection(childVM.IndicatorId, childVM.IsMainIndicator);
                        }
                        // The group node is removed only from ChildItems[0] of the bottom root.
                        _leftBottomRootVM.ChildItems[0].ChildItems.Remove(groupVM);
                        if (IndicatorConfig.Instance.IndicatorTempCategorySet.Contains(groupVM.NodeName))
                        {
                            IndicatorConfig.Instance.IndicatorTempCategorySet.Remove(groupVM.NodeName);
                        }
                        // Keys are gathered first and removed in a second loop, so the dictionary
                        // is not changed while it is being enumerated.
                        List<string> removeIndicatorIdList = new List<string>();
                        foreach (KeyValuePair<string, IndicatorModel> kvp in IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic)
                        {
                            if (kvp.Value.Category == groupVM.NodeName)
                            {
                                removeIndicatorIdList.Add(kvp.Key);
                            }
                        }
                        foreach (string key in removeIndicatorIdList)
                        {
                            IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.Remove(key);
                        }
                        // Closes the group context menu if one exists.
                        if (_groupMenu != null)
                        {
                            _groupMenu.IsOpen = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Renames a group after the dialog is confirmed, moving every indicator whose Category
        /// matches the old name and saving each one.
        /// </summary>
        private async void GroupReName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.DataContext is LeftTreeViewItemViewModel viewModel && viewModel != null)
            {
                var vm = new MyLanguageRenameViewModel(viewModel.NodeName, "重命名", true);
                var result = GetDialogWindowResult(vm);
                if (result.HasValue && result.Value)
                {
                    string oldName = viewModel.NodeName;
                    string newName = vm.CurrentName;
                    List<IndicatorModel> modifiedIndicatorModels = new List<IndicatorModel>();
                    // The category change runs in parallel over the dictionary; the lock guards
                    // the shared List, whose Add is not safe for concurrent callers.
                    Parallel.ForEach(IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic, indicator =>
                    {
                        if (indicator.Value.Category == oldName)
                        {
                            indicator.Value.Category = newName;
                            lock (modifiedIndicatorModels)
                            {
                                modifiedIndicatorModels.Add(indicator.Value);
                            }
                        }
                    });
                    // The saves run one at a time after the parallel pass, and each is followed by
                    // AfterSaveIndicatorAsync with its response.
                    foreach (IndicatorModel indicatorModel in modifiedIndicatorModels)
                    {
                        IndicatorCommonResponseModel indicatorCommonResponseModel = await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel, false);
                        await AfterSaveIndicatorAsync(indicatorModel, indicatorCommonResponseModel, false);
                    }
                    // The old name is removed only if present, and the new name is always added,
                    // so the temp category set keeps the renamed group even when it holds no
                    // indicators.
                    if (IndicatorConfig.Instance.IndicatorTempCategorySet.Contains(oldName))
                    {
                        IndicatorConfig.Instance.IndicatorTempCategorySet.Remove(oldName);
                    }
                    IndicatorConfig.Instance.IndicatorTempCategorySet.Add(newName);
                    // The node name changes last, after every indicator has been saved under the
                    // new category.
                    viewModel.NodeName = newName;
                }
            }
        }
    }

}
