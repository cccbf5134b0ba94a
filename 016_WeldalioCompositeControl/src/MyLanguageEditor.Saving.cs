/*
 * Handles what the indicator editor does after a test, apply or publish click, and saves, moves
 * and deletes custom indicators. HandlePlotSuccessAsync sends each click to a local handler. Apply
 * and publish go through SaveCurrentIndicatorAsync. It compares the edited model from Save with
 * the cached model in IndicatorConfig and calls ChangeIndicatorSaveToAsync when their IsCloudSync
 * differs. SaveIndicatorAsync and AfterSaveIndicatorAsync then write the model and react to the
 * server status. Moving between cloud and local renames the id in the parameter manager, the
 * config cache, the model and the view model. _lastClickVM is the shared current indicator, and
 * the chart widget and formula pack serve test plotting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.IndicatorCloudModel;
using Weldalio.Sdk.Helper;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Jalsavan.Sdk;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 自定义指标，指标编辑器主控件
    /// </summary>
    public partial class MyLanguageEditor : Border, IFuncEditor
    {
        #region 测试和写纸相关

        /// <summary>
        /// 点击写纸或者测试后出现图形
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="clickFrom"></param>
        /// <returns></returns>
        private async Task HandlePlotSuccessAsync(LeftTreeViewItemViewModel vm, EditorClickFrom clickFrom)
        {
            // The click source picks one local handler, and any other source completes at once.
            // The handlers are local functions, so they read vm and clickFrom from the enclosing
            // call.
            await (clickFrom switch
            {
                    EditorClickFrom.FromTestBtn => HandleAfterTestAsync(),
                     EditorClickFrom.FromApplyBtn => HandleAfterApplyAsync(),
                     EditorClickFrom.FromPublishBtn => HandleAfterPublishAsync(),
               _ => Task.CompletedTask
            });

            // A null reply from the single-indicator request is treated as a local-only indicator,
            // and the user is asked to sync it to the cloud first. Otherwise only unsaved source
            // edits are saved before the publish window opens. Any failed save returns before the
            // tracking call and the window.
            async Task HandleAfterPublishAsync()
            {
                // Runs the close-icon handler directly with a null sender and null event arguments
                // before any dialog or save.
                formulaChartGroupCloseIcon_PreviewMouseLeftButtonDown(null,null);
                IndicatorModel resultModel = await IndicatorRequestHelper.RequestSingleIndicatorAsync(vm.IndicatorId,vm.IndicatorTypeVM,vm.IndicatorVersion);
                if (resultModel == null)
                {
                    var data = new DialogWindowViewModel { ContentText = "本地指标无法发布至广场，是否将指标先同步到云端，再发布至广场？" };
                    data.Title = "本地指标发布至广场";
                    data.LeftButtonText = "同步并发布";
                    data.RightButtonText = "取消";
                    // Returns the button the user chose. Only the left button continues to sync
                    // and publish.
                    var result = DialogWindowShow.Show(data, null, _parentWindow, null, true);
                    
                    // 用户点击右上角关闭或者取消
                    if (result == StandardDialogResult.Close || result == StandardDialogResult.RightBtn)
                        return;
                    // The target is switched on the view model before saving.
                    // SaveCurrentIndicatorAsync moves the indicator only when the model from Save
                    // and the cached model disagree on IsCloudSync and the id is not in
                    // _newAddedIndicator.
                    vm.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud;
                    // Captured so the flag can be put back if the save below fails.
                    var sourceCodeHasChanged = vm.SourceCodeHasChanged;
                    if (!await SaveCurrentIndicatorAsync(vm))
                    {
                        // When the sync fails, the target goes back to Local and the change flag
                        // keeps its earlier value, so the indicator stays a plain local one.
                        vm.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Local;
                        vm.SourceCodeHasChanged = sourceCodeHasChanged;
                        MessageTipWindowShow.GlobalTipShow("保存失败", TipIconKeys.Fail);
                        return;
                    }
                }
                else if (vm.SourceCodeHasChanged)
                {
                    // A cloud indicator with unsaved source edits is saved before publishing. On
                    // failure the target is set to Local and the publish is dropped. Unlike the
                    // branch above, the change flag is not restored here.
                    if (!await SaveCurrentIndicatorAsync(vm))
                    {
                        vm.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Local;
                        MessageTipWindowShow.GlobalTipShow("保存失败", TipIconKeys.Fail);
                        return;
                    }
                }
                // Burying point for the upload action. The id and the string array are passed
                // through to the Bratenor tracking call as they are.
                BratenorControl.SendActionAnywhere(25080, _pageName,
                    BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                    BratenorBurying.Normal, null, new string[2]
                    {
                        "同花顺指标",
                        "上传"
                    });
                // Reached only after a successful save, or when the cloud indicator had no source
                // edits. Both flags are cleared before the publish window opens.
                vm.SourceCodeHasChanged = false;
                vm.IsDraft = false;
                // Example: a first upload opens the window with "publish". When IsUploadToSquare
                // is already true, it opens with "edit" for the same id.
                var flag = "publish";
                if (vm.IsUploadToSquare)
                {
                    flag = "edit";
                }

                IndicatorSquarePublishWindowManager.Instance.ShowWindow(flag, vm.IndicatorId, string.Empty);
            }

            // Apply saves with isAfterPlot set. SaveCurrentIndicatorAsync can then save the cached
            // local model when it already has line styles. On success the item moves to the top of
            // its group, is added to the recent list and gets a forced parameter refresh.
            async Task HandleAfterApplyAsync()
            {
                formulaChartGroupCloseIcon_PreviewMouseLeftButtonDown(null,null);
                
                var isSaveSuc = await SaveCurrentIndicatorAsync(vm, true);
                // Evaluated once. A system indicator never takes part in the reorder below, but
                // the recent list and the parameter refresh still run for it.
                var isSysIndicator = IndicatorConfig.IsSystemIndicator(vm.IndicatorTypeVM);
                if (isSaveSuc)
                {
                    // 如果应用成功，置顶并保存到最近使用
                    foreach (var group in _leftBottomRootVM.ChildItems[0].ChildItems)
                    {
                        // Only the group under the first root whose name equals the indicator's
                        // category is searched. Example: an item at index 3 gives Move(3, 0),
                        // putting it first and shifting the items before it down by one.
                        if (group.NodeName != vm.Category || isSysIndicator)
                            continue;
                        var index = -1;
                        foreach (var item in group.ChildItems)
                        {
                            if (item.IndicatorId != vm.IndicatorId)
                                continue;
                            index = group.ChildItems.IndexOf(item);
                            break;
                        }
                        // An index of -1 (not found) or 0 (already first) leaves the order alone.
                        // Either way the search ends, since one category matches one group.
                        if (index == -1 || index == 0)
                            break;
                        group.ChildItems.Move(index, 0);
                        break;
                    }

                    BringCurrentIndicatorToView(vm, 0);
                    AddToFavouriteList(vm);
                    // 手动应用后，通知强制更新指标参数
                    AppService.ConsoleEvent.InvokeIndicatorParameterForceUpdateEvent(vm.IndicatorId);
                    TippBox.Show("", "应用成功", this, PlacementMode.Center, 2);
                }
                else
                {
                    MessageTipWindowShow.GlobalTipShow("保存失败", TipIconKeys.Fail);
                }
            }
            
            // Testing saves nothing. It shows the chart close icon, hides the result panel and
            // resets _lastClickFrom to FromOthers.
            async Task HandleAfterTestAsync()
            {
                formulaChartGroupCloseIcon.Visibility = Visibility.Visible;
                TestResultContainer.Visibility = Visibility.Collapsed;
                _lastClickFrom = EditorClickFrom.FromOthers;
            }
        }
        #endregion
        #region 指标保存相关
        
        /// <summary>
        /// 在保存指标前，先把指标VM转成Model
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="isAfterPlot">是否在出图后点击保存</param>
        /// <returns></returns>
        private async Task<bool> SaveCurrentIndicatorAsync(LeftTreeViewItemViewModel vm, bool isAfterPlot = false)
        {
            // An indicator without an id counts as saved. So does the case where either model
            // below is null. In both cases the caller sees success and nothing is written.
            if (string.IsNullOrEmpty(vm.IndicatorId))
                return true;
            // Save builds the edited model from the view model. The model from IndicatorConfig is
            // the cached state, and the two are compared below.
            var changedModel = await Save(vm, isAfterPlot);
            var unchangedModel = IndicatorConfig.GetIndicatorModelById(vm.IndicatorId);
            if (changedModel == null || unchangedModel == null)
                return true;
            // 并不知道是保存到云端还是本地，先默认已经保存好
            var changeSaveToFlag = true;
            // A change of target between cloud and local runs the move first. Ids still in
            // _newAddedIndicator skip the move and go straight to the write below.
            if (!changedModel.IsCloudSync.Equals(unchangedModel.IsCloudSync) && !_newAddedIndicator.Contains(vm.IndicatorId))
            {
                changeSaveToFlag = await ChangeIndicatorSaveToAsync(changedModel, vm);
            }

            // 出图后保存的本地指标，若原指标已有线形，直接保存原指标
            var saveSucFlag = false;
            // Example: apply after plotting, with both models Local and the cached model holding
            // LineStyles text. The cached model is saved with IsDraft cleared, and changedModel is
            // repointed so the cache refresh below uses that same object.
            if (isAfterPlot && (changedModel.IsCloudSync.Equals((long)IndicatorCloudEnum.IsCloudSyncEnum.Local)
                && unchangedModel.IsCloudSync.Equals((long)IndicatorCloudEnum.IsCloudSyncEnum.Local)) && !string.IsNullOrEmpty(unchangedModel.LineStyles))
            {
                unchangedModel.IsDraft = false;
                saveSucFlag = await SaveIndicatorAsync(unchangedModel);
                changedModel = unchangedModel;
            }
            else
            {
                saveSucFlag = await SaveIndicatorAsync(changedModel);           
            }
            // Whether the save succeeded or not, the id leaves both pending sets, so a later save
            // no longer treats it as newly added.
            if (_newAddedIndicator.Contains(vm.IndicatorId))
                _newAddedIndicator.Remove(vm.IndicatorId);
            if (_tempCache.Contains(vm.IndicatorId))
                _tempCache.Remove(vm.IndicatorId);
            // For local targets and for every save after a plot, the cache entry is replaced by a
            // remove followed by an add. Other cloud saves leave the cache entry as it is.
            if (changedModel.IsCloudSync.Equals((long)IndicatorCloudEnum.IsCloudSyncEnum.Local) || isAfterPlot)
            {
                IndicatorConfig.RemoveCacheIndicatorModel(changedModel);
                IndicatorConfig.AddIndicatorToCache(changedModel);
            }
            // Both the target change and the write must succeed. A false from either makes the
            // callers show the failure tip.
            return changeSaveToFlag && saveSucFlag;
        }

        /// <summary>
        /// The out list is always filled from the parameter manager for the current period. Edited
        /// source, or a null or empty list, returns an empty string instead of JSON.
        /// </summary>
        private string GetLineInfoModelJsonStr(LeftTreeViewItemViewModel viewModel, out List<IndicatorLineInfoModel> indicatorLineModelList)
        {
            // 保存线形，每次都保存一个新的线形，使线形缓存的任何改变都跟随指标保存
            indicatorLineModelList = Weldalio.Sdk.IndicatorParameterManager.Instance.GetIndicatorLineInfoModels(viewModel.IndicatorId, _currentPeriod);
            if (viewModel.SourceCodeHasChanged || indicatorLineModelList == null || indicatorLineModelList.Count == 0)
                return string.Empty;
            
            return JsonParser.Instanse.Serialize(indicatorLineModelList);
        }
        private string GetExtraYAxisParams()
        {
            // Joins the four extra Y-axis inputs in order with commas, and empty boxes keep their
            // slot. Example: 10, empty, 30 and 40 give "10,,30,40".
            return $"{ExtraYAxisTextInput1.Text},{ExtraYAxisTextInput2.Text},{ExtraYAxisTextInput3.Text},{ExtraYAxisTextInput4.Text}";
        }
        
        /// <summary>
        /// Builds the parameter JSON and four parallel lists from PropertySettingViewModels. Every
        /// out list is created fresh, so callers get empty lists rather than null when there are no
        /// parameters.
        /// </summary>
        private string GetParamJsonStr(out List<double> paramValList, out List<IndicatorParamModel> indicatorParamModels,
            out List<string> paramNameList
            , out List<KeyValuePair<double, double>> paramMinMaxList)
        {
            paramValList = new List<double>();
            paramNameList = new List<string>();
            paramMinMaxList= new List<KeyValuePair<double, double>>();
            indicatorParamModels = new List<IndicatorParamModel>();
            if (PropertySettingViewModels.Count == 0)
            {
                return string.Empty;
            }
            
            var jsonArray = new System.Text.Json.Nodes.JsonArray();
            foreach (var paramVM in PropertySettingViewModels)
            {
                // A row with any empty field is skipped entirely. This keeps all four lists and
                // the JSON array the same length, so index i names the same parameter in each.
                if (string.IsNullOrEmpty(paramVM.ParamName) || string.IsNullOrEmpty(paramVM.Val) ||
                    string.IsNullOrEmpty(paramVM.MinVal) || string.IsNullOrEmpty(paramVM.MaxVal))
                {
                    continue;
                }
                // Each kept row becomes an object with param_name, default, low and high. Example:
                // name N, value 5, min 1 and max 100 give
                // {"param_name":"N","default":5,"low":1,"high":100}, and the pair (1, 100) goes
                // into paramMinMaxList.
                var jsonObj = new System.Text.Json.Nodes.JsonObject
                {
                    { "param_name", paramVM.ParamName }
                };
                paramNameList.Add(paramVM.ParamName);
                var val = 0.0;
                if (!string.IsNullOrEmpty(paramVM.Val))
                {
                    val = paramVM.Val.ValueAsDouble();
                }
                jsonObj.Add("default", val);
                paramValList.Add(val);
                var min = 0.0;
                if (!string.IsNullOrEmpty(paramVM.MinVal))
                {
                    min = paramVM.MinVal.ValueAsDouble();
                }
                jsonObj.Add("low", min);
                var max = 0.0;
                if (!string.IsNullOrEmpty(paramVM.MaxVal))
                {
                    max = paramVM.MaxVal.ValueAsDouble();
                }
                jsonObj.Add("high", max);
               
                paramMinMaxList.Add(new KeyValuePair<double, double>(min,max));
               
                jsonArray.Add(jsonObj);
                indicatorParamModels.Add(new IndicatorParamModel()
                {
                    ParamName = paramVM.ParamName,
                    Default = val,
                    Low = min,
                    High = max
                });
            }

            // If every row was skipped, the array is empty and the result is the same empty string
            // as for no parameters.
            if (jsonArray.Any())
            {
                return jsonArray.ToJsonString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 保存指标保存的具体内容
        /// </summary>
        /// <param name="indicatorModel">要改动的指标，指标内容已完成设置</param>
        /// <param name="forceUpload">是否强制上传指标，不考虑版本问题</param>
        /// <returns></returns>
        private async Task<bool> SaveIndicatorAsync(IndicatorModel indicatorModel, bool forceUpload = false)
        {
            // The helper writes the model and returns the server response, which may be null. This
            // path always passes ifTip as true, so dialogs can appear, and forceUpload is passed
            // through for the overwrite retry.
            var res = await IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel, forceUpload);
            return await AfterSaveIndicatorAsync(indicatorModel, res, true);
        }

        /// <summary>
        /// 修改完数据后，进行保存相关的操作
        /// </summary>
        /// <param name="indicatorModel">指标本身</param>
        /// <param name="responseModel">返回云端修改结果</param>
        /// <param name="ifTip">是否发送提示</param>
        private async Task<bool> AfterSaveIndicatorAsync(IndicatorModel indicatorModel,
            IndicatorCommonResponseModel responseModel, bool ifTip = false)
        {
            // A null response is judged only by the model's target. A Local model counts as saved,
            // and a Cloud model with no reply counts as failed.
            if (responseModel != null)
            {
                // Success needs the success code and non-empty data. Parsed data updates Version,
                // which is written to the local file before the cloud draft is deleted. A success
                // whose data does not parse still returns true without those steps.
                if (responseModel.StatusCode == (int)IndicatorCloudEnum.RequestCloudStatusEnum.Success
                    && !string.IsNullOrEmpty(responseModel.Data.ToString()))
                {
                    var saveResultModel = Weldalio.Util.JsonHelper.DeserializeObjectByString<SaveIndicatorResponseModel>(responseModel.Data.ToString());
                    if (saveResultModel != null)
                    {
                        indicatorModel.Version = saveResultModel.Version;
                        IndicatorFileHelper.TrySaveCustomIndicatorModelToFile(indicatorModel);
                        IndicatorConfig.DeleteCloudDraftIndicator(indicatorModel.IndicatorId);
                    }

                    return true;
                }
                
                // On a version conflict the user may force an upload. The retry calls
                // SaveIndicatorAsync with forceUpload true, which comes back through this method,
                // and its result becomes this result. Any other button returns false.
                if (ifTip && responseModel.StatusCode == (int) IndicatorCloudEnum.RequestCloudStatusEnum.VersionInvalid)
                {
                    var data = new DialogWindowViewModel();
                    data.Title = "保存失败";
                    data.ContentText = "云指标保存失败，本地版本落后云端版本，是否强制重新上传？";
                    var dataViewModel = data;
                    var dialogWindow = new DialogWindow(DialogWindowType.LeftRight, dataViewModel)
                    {
                        Topmost = true
                    };
                    if (dialogWindow.ShowDialog() == StandardDialogResult.LeftBtn)
                    {
                        return await SaveIndicatorAsync(indicatorModel,true);
                    }

                    return false;
                }
                // When the cloud count limit is hit, the current view model is set to Local and
                // passed to ChangeIndicatorSaveToAsync, and the save then reports success. With no
                // current view model, control falls to the final return, which is true only for a
                // Local model.
                if (ifTip && responseModel.StatusCode == (int)IndicatorCloudEnum.RequestCloudStatusEnum.IndicatorCountOverMax)
                {
                    if (TryGetCurrentViewModel(out var viewModel))
                    {
                        viewModel.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Local;

                        await ChangeIndicatorSaveToAsync(indicatorModel, viewModel);
                        DialogWindowShow.OnlyLeftButtonShow("云指标添加数量超过限制，已自动将当前指标转为本地指标。", null, null, "保存失败", true);
                        return true;
                    }
                }
                else if (ifTip &&
                         responseModel.StatusCode ==
                         (int)IndicatorCloudEnum.RequestCloudStatusEnum.IndicatorNameDuplicated)
                {
                    DialogWindowShow.OnlyLeftButtonShow("云指标名称重复，请修改后再次应用。", null, null, "保存失败", true);
                    return false;
                }
                else
                {
                    // Every other status is logged and counted as a failure, as are the three
                    // special statuses when ifTip is false.
                    LogHelper.Quote.LogError($"Save Cloud Indicator Error,code：{responseModel.StatusCode},msg：{responseModel.StatusMsg}");
                    return false;
                }
            }

            // 如果保存到本地，返回true
            return indicatorModel.IsCloudSync.Equals((long)IndicatorCloudEnum.IsCloudSyncEnum.Local);
        }
        
        /// <summary>
        /// 指标由本地变到云或由云变到本地
        /// </summary>
        /// <param name="indicatorModel"></param>
        /// <param name="vm"></param>
        private async Task<bool> ChangeIndicatorSaveToAsync(IndicatorModel indicatorModel, LeftTreeViewItemViewModel vm)
        {
            // The cached model gives the current target and the view model the wanted one. Only a
            // Cloud cache with a Local view model runs CancelCloudAsync. Every other combination
            // is handled as a move to the cloud.
            var cacheModel = Weldalio.Sdk.IndicatorConfig.GetIndicatorModelById(indicatorModel.IndicatorId);

            // A missing cache entry or argument reports failure and changes nothing.
            if (cacheModel == null || indicatorModel == null || vm == null)
                return false;
            if (cacheModel.IsCloudSync == (long) Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Cloud
                && vm.IsCloudSync == (long) Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Local)
            {
                // 转向本地
                await CancelCloudAsync(indicatorModel, vm);
            }
            else
            {
                // 转向云
                if (indicatorModel.IndicatorId.StartsWith(Weldalio.Sdk.IndicatorConfig.TempIndicatorId))
                {
                    // An id with the temporary prefix is swapped for one requested from the
                    // server. The local file under the old id is deleted first, then the id is
                    // renamed in the parameter manager, the config cache, the model and the view
                    // model, in that order.
                    var indicatorId = await Weldalio.Sdk.Helper.IndicatorRequestHelper.RequestSingleIndicatorIdAsync();
                    if (!string.IsNullOrEmpty(indicatorId))
                    {
                        Weldalio.Sdk.IndicatorFileHelper.TryDeleteLocalCustomIndicatorModel(indicatorModel);
                        Weldalio.Sdk.IndicatorParameterManager.Instance.ChangeIndicatorParamId(indicatorModel.IndicatorId, indicatorId);
                        Weldalio.Sdk.IndicatorConfig.ChangeIndicatorCacheId(indicatorModel.IndicatorId, indicatorId);
                        indicatorModel.IndicatorId = indicatorId;
                        vm.IndicatorId = indicatorId;
                    }
                    else
                    {
                        // With no new id, the move is dropped. Model and view model both go back
                        // to Local, and false makes SaveCurrentIndicatorAsync report failure.
                        indicatorModel.IsCloudSync = (long)Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Local;
                        vm.IsCloudSync = (long)Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Local;
                        return false;
                    }
                }
                
               
                // The cached model's local file is deleted, the model is marked Cloud and moved in
                // the config cache, and the cached line styles and parameters are uploaded under
                // the current id.
                Weldalio.Sdk.IndicatorFileHelper.TryDeleteLocalCustomIndicatorModel(cacheModel);
                indicatorModel.IsCloudSync = (long)Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Cloud;
                Weldalio.Sdk.IndicatorConfig.MoveLocalIndicatorToCloud(indicatorModel.IndicatorId);
                await Weldalio.Sdk.IndicatorParameterManager.Instance.UploadIndicatorParameterAsync(indicatorModel.IndicatorId, cacheModel.LineStyles, cacheModel.Params);
            }
            return true;
        }
        
        /// <summary>
        /// Moves a cloud indicator to local storage, and the order of steps matters. Parameters are
        /// refreshed and merged into the model while the old cloud id still keys them. Then the
        /// cloud copy is deleted, caches and parameters are renamed to the new id, and the model is
        /// saved locally before the old file is removed.
        /// </summary>
        private static async Task CancelCloudAsync(IndicatorModel indicatorModel, LeftTreeViewItemViewModel vm)
        {
            // 重新请求指标ID
            var newIndicatorId = await Weldalio.Sdk.Helper.IndicatorRequestHelper.RequestSingleIndicatorIdAsync();
            // When the server gives no id, a local id is built from the temporary prefix followed
            // by the indicator name.
            if (string.IsNullOrEmpty(newIndicatorId))
                newIndicatorId = Weldalio.Sdk.IndicatorConfig.TempIndicatorId + indicatorModel.Name;
            
            // 获取参数，把对于云指标参数列表（Line和Param）中的辅助键替换
            await Weldalio.Sdk.IndicatorParameterManager.Instance.ForceUpdateIndicatorParameterAsync(indicatorModel.IndicatorId);
            // If the manager's style map has no "ALL" entry, one is filled from the model's
            // LineStyles, which may hold either a keyed map or a plain list. Example: text that is
            // a JSON list fails the map parse, parses as a list and becomes "ALL". A null map
            // leaves LineStyles unchanged.
            var indicatorAllLineStyle = Weldalio.Sdk.IndicatorParameterManager.GetIndicatorAllLineStyleStr(indicatorModel.IndicatorId);
            if (indicatorAllLineStyle != null)
            {
                if (!indicatorAllLineStyle.ContainsKey("ALL"))
                {
                    var dic = Weldalio.Util.JsonParser.Instanse.DeserializeToObjectWithNoLog<Dictionary<string, List<IndicatorLineInfoModel>>>(indicatorModel.LineStyles);
                    var list = new List<IndicatorLineInfoModel>();
                    if (dic == null)
                    {
                        list = Weldalio.Util.JsonParser.Instanse.DeserializeToObjectWithNoLog<List<IndicatorLineInfoModel>>(indicatorModel.LineStyles);
                    }
                    else
                    {
                        dic.TryGetValue("ALL", out list);
                    }
                    if (list != null)
                        indicatorAllLineStyle["ALL"] = list;
                }
                indicatorModel.LineStyles = Weldalio.Util.JsonHelper.SerializeObjectByModel(indicatorAllLineStyle);
            }

            // Parameters go through the same merge as line styles, with Params as the source for a
            // missing "ALL" entry.
            var indicatorAllParam = Weldalio.Sdk.IndicatorParameterManager.GetIndicatorAllParamStr(indicatorModel.IndicatorId);
            if (indicatorAllParam != null)
            {
                if (!indicatorAllParam.ContainsKey("ALL"))
                {
                    var dic = Weldalio.Util.JsonParser.Instanse.DeserializeToObjectWithNoLog<Dictionary<string, List<IndicatorParamModel>>>(indicatorModel.Params);
                    var list = new List<IndicatorParamModel>();
                    if (dic == null)
                    {
                        list = Weldalio.Util.JsonParser.Instanse.DeserializeToObjectWithNoLog<List<IndicatorParamModel>>(indicatorModel.Params);
                    }
                    else
                    {
                        dic.TryGetValue("ALL", out list);
                    }
                    if (list != null)
                        indicatorAllParam["ALL"] = list;
                }
                indicatorModel.Params = Weldalio.Util.JsonHelper.SerializeObjectByModel(indicatorAllParam);
            }


            // 删除云端数据
            await Weldalio.Sdk.Helper.IndicatorRequestHelper.TryDelectCloudCusntomIndicatorModelAsync(indicatorModel.IndicatorId);
            
            // 转指标缓存
            var delayDeleteModel = indicatorModel.ShallowCopy();
            // delayDeleteModel is taken before the id changes, and it is the model used at the end
            // to delete the old cloud file. The cache is moved before the parameter ids are
            // renamed, and both before the model takes the new id.
            Weldalio.Sdk.IndicatorConfig.MoveCloudIndicatorToLocal(indicatorModel.IndicatorId, newIndicatorId);

            Weldalio.Sdk.IndicatorParameterManager.Instance.ChangeIndicatorParamId(indicatorModel.IndicatorId, newIndicatorId);

            indicatorModel.IndicatorId = newIndicatorId;
            // 转本地文件编辑器中和指标缓存
            vm.IndicatorId = newIndicatorId;
            indicatorModel.IsCloudSync = (long)Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Local;
            await Weldalio.Sdk.IndicatorFileHelper.TrySaveCustomIndicatorModelAsync(indicatorModel);

            // 删除真实指标文件
            delayDeleteModel.IsCloudSync = (long)Weldalio.Sdk.IndicatorCloudEnum.IsCloudSyncEnum.Cloud;
            Weldalio.Sdk.IndicatorFileHelper.TryDeleteLocalCustomIndicatorModel(delayDeleteModel);
        }
        #endregion
        #region 指标删除相关

        /// <summary>
        /// 删除分组及其中的所有指标
        /// </summary>
        /// <param name="groupName">分组名</param>
        /// <returns></returns>
        private async Task<bool> DeleteGroupAsync(string groupName)
        {
            // The default group is matched by name, ignoring case, and is never deleted.
            if (groupName.Equals(SelfIndicatorGroupName, StringComparison.OrdinalIgnoreCase))
            {
                MessageTipWindowShow.GlobalTipShow("默认分组，无法删除", TipIconKeys.Warning);
                return false;
            }
            var result = DialogWindowShow.Show("确认删除分组“" + groupName + "”及其中的所有指标？", "删除分组", "确认删除", "取消",
                _parentWindow, null, true, false);
            // Any answer other than the left button, including closing the dialog, cancels and
            // returns false.
            if (result != StandardDialogResult.LeftBtn)
                return false;
            // Only the first root's groups are searched. For each indicator in the named group,
            // its file and parameters are deleted and it is taken out of the open tabs. True is
            // returned once confirmed, even if no group matched.
            foreach (var group in _leftBottomRootVM.ChildItems[0].ChildItems)
            {
                if (group.NodeName != groupName)
                    continue;
                foreach (var item in group.ChildItems)
                {
                    await IndicatorFileHelper.TryDeleteCustomIndicatorModelFileAsync(IndicatorConfig.GetIndicatorModelById(item.IndicatorId));
                    await IndicatorParameterManager.Instance.RemoveIndicatorParameterAsync(item.IndicatorId);
                    DragTabItemViewModels.Remove(item);
                }
                break;
            }
            return true;
        }

        /// <summary>
        /// 从左侧模型树中删除指标
        /// </summary>
        /// <param name="indicatorVM"></param>
        private async Task DeleteIndicatorTreeView(LeftTreeViewItemViewModel indicatorVM)
        {
            // A null view model, or a confirmation that returns false, leaves everything
            // unchanged.
            var isDeleted = indicatorVM != null;
            if (isDeleted)
                isDeleted = await ConfirmDeleteIndicatorAsync(indicatorVM);
            if (isDeleted)
                await RemoveIndicatorInternal(indicatorVM);
        }

        /// <summary>
        /// 从左侧最底层分组中移除指标
        /// </summary>
        /// <param name="viewModel"></param>
        private void RemoveFromBottomCollection(LeftTreeViewItemViewModel viewModel)
        {
            // Custom indicators are looked for under the self-indicator root and square indicators
            // under the square root, each in the group named by Category. Other types are never
            // removed. The loop stops at the first root where a matching group was found.
            foreach (var rootGroup in _leftBottomRootVM.ChildItems)
            {
                var isRemoved = false;
                if (viewModel.IndicatorTypeVM == EnumExtension.GetDescription(IndicatorCloudEnum.IndicatorTypeEnum.Custom)
                    && rootGroup.NodeName == SelfIndicatorGroupName)
                {
                    foreach (var group in rootGroup.ChildItems)
                    {
                        if (group.NodeName != viewModel.Category)
                            continue;
                        group.ChildItems.Remove(viewModel);
                        isRemoved = true;
                        break;
                    }
                }
                else if (viewModel.IndicatorTypeVM == EnumExtension.GetDescription(IndicatorCloudEnum.IndicatorTypeEnum.Square)
                         && rootGroup.NodeName == SquareGroupName)
                {
                    foreach (var group in rootGroup.ChildItems)
                    {
                        if (group.NodeName != viewModel.Category)
                            continue;
                        group.ChildItems.Remove(viewModel);
                        isRemoved = true;
                        break;
                    }
                }
                if (isRemoved)
                    return;
            }
        }

        /// <summary>
        /// 移除指标后，打开下一个指标
        /// </summary>
        /// <param name="indicatorVM"></param>
        private async Task RemoveIndicatorInternal(LeftTreeViewItemViewModel indicatorVM)
        {
            // Without the indicator menu, none of the removal steps run.
            if (_indicatorMenu == null)
                return;
            _indicatorMenu.IsOpen = false;
            DragTabItemViewModels.Remove(indicatorVM);
            RemoveFromTopCollection(indicatorVM.IndicatorId, indicatorVM.IsMainIndicator);
            RemoveFromBottomCollection(indicatorVM);
            // After removal, the last open tab is reopened. With no tabs left, the first item of
            // the first non-empty top group opens, then the first item under the second bottom
            // root, or nothing at all.
            if (DragTabItemViewModels.Count > 0)
            {
                await OpenNewDragTabItemAsync(DragTabItemViewModels[DragTabItemViewModels.Count - 1]);
            }
            else
            {
                LeftTreeViewItemViewModel nextVM = null;
                foreach (var group in _leftTopRootVM.ChildItems)
                {
                    if (group.ChildItems.Count > 0)
                    {
                        nextVM = group.ChildItems[0];
                        break;
                    }
                }
                if (nextVM == null)
                    nextVM = _leftBottomRootVM.ChildItems[1].ChildItems.FirstOrDefault();
                if (nextVM != null)
                    await OpenNewDragTabItemAsync(nextVM);
            }
            // The page cache entry is dropped last, after the next indicator has been opened.
            IndicatorConfig.DeletePageIndicatorCache(indicatorVM.IndicatorId);
        }
        #endregion
        #region 图表和当前指标相关

        /// <summary>
        /// 创建出图用的K线图组件
        /// </summary>
        /// <param name="sec"></param>
        private void CreateChartWidget(Security sec)
        {
            // If the module host returns no agent, _candleChartGroup keeps its earlier value. If
            // the group is not a Widget, the field becomes null. In both cases nothing is placed
            // in the container.
            var chartGroupAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, null) as IChartGroupAgent;
            if (chartGroupAgent == null)
                return;
            _candleChartGroup = chartGroupAgent.MakeChartGroup(ChartFamily.Candle) as Widget;
            if (_candleChartGroup == null)
                return;
            _candleChartGroup.CastGroup = WidgetGroups.InLayout;
            if (_candleChartGroup is IRefactoryChartGroup chartGroup)
            {
                chartGroup.is_have_cross_line = true;
                chartGroup.InitializeLayout();
                chartGroup.OuterSetIndicatorPanelVisible(false, false);
                chartGroup.IsEnableIndicatorTitlePanel = false;
                chartGroup.IsShowIndicatorManage = false;
                chartGroup.IsShowMainChartBtn = false;
                chartGroup.ChartGridLayoutSetting = new ChartGridLayoutParams(6, 4);
                chartGroup.AllIndicatorKeys = new HashSet<string>
                {
                    IndicatorIds.CandleIndicatorId,
                    IndicatorIds.CandleMyLanguageIndicatorId,
                    IndicatorIds.CandleMainMyLanguageIndicatorId
                };
                chartGroup.menu_is_show_cross_line = true;
            }
            if (_candleChartGroup is ISecuritySettable securitySettable)
            {
                // A null security falls back to a fixed default security, so the chart is always
                // given one.
                if (sec == null)
                    sec = new Security(Markets.ShenzhenStockA, "300033");
                securitySettable.Security = sec;
            }
            chartGroupContainer.Child = _candleChartGroup;
        }

        /// <summary>
        /// 获取主图或副图的公式接口
        /// </summary>
        /// <param name="isMain"></param>
        private void SetFormulaPack(bool isMain)
        {
            // Takes the main or sub-chart pack from the chart group. If the group cannot provide
            // one, the field is cleared so no pack from an earlier chart remains.
            if (_candleChartGroup is ICandleChartGroupGettable chartGroupGettable)
            {
                _formulaGettableInterface = chartGroupGettable.GetMyLanguagePack(isMain);
                return;
            }
            _formulaGettableInterface = null;
        }

        /// <summary>
        /// _lastClickVM is set by SetCurrentViewModel. The result is false only while no indicator
        /// has been made current.
        /// </summary>
        private bool TryGetCurrentViewModel(out LeftTreeViewItemViewModel viewModel)
        {
            viewModel = _lastClickVM;
            return viewModel != null;
        }

        /// <summary>
        /// 设置当前编辑的指标
        /// </summary>
        /// <param name="vm"></param>
        private void SetCurrentViewModel(LeftTreeViewItemViewModel vm)
        {
            // The view model is added to the tabs and its group is loaded before it becomes
            // current. The result area and notices are then reset, so nothing from the previous
            // indicator stays on screen.
            AddToDragTabItemCollctions(vm);
            LoadCurrentGroup(vm, false);
            _lastClickVM = vm;
            IndicatorEditorRightContainer.DataContext = vm;
            RemoveIndicatorResultContainer();
            // Updates both the static current item on LeftTreeViewItemViewModel and the flags on
            // the open tabs.
            LeftTreeViewItemViewModel.SetCurrentEditIndicatorItem(vm);
            SetCurrentEditIndicatorItem(vm);
            vm.RestoreEnabled = false;
            TestResultContainer.Visibility = Visibility.Collapsed;
            FormulaDescriptionScrollViewer.ScrollToTop();
            ResetNoticeList(vm);
        }

        private void SetCurrentEditIndicatorItem(LeftTreeViewItemViewModel vm)
        {
            // Marks vm current and clears the flag on every other open tab, matching by id. vm is
            // flagged even when it is not among the tabs, and a different tab object with the same
            // id is left unchanged.
            if (!DragTabItemViewModels.Any(item => item.IndicatorId == vm.IndicatorId))
                vm.IsCurrentEditIndicator = true;
            foreach (var item in DragTabItemViewModels)
            {
                if (item.IndicatorId == vm.IndicatorId)
                    vm.IsCurrentEditIndicator = true;
                else
                    item.IsCurrentEditIndicator = false;
            }
        }
        #endregion
    }
}
