/*
 * Reacts to outside notifications about indicators shown in the editor: install changes from the
 * indicator square, push messages from other clients, finished reviews, and requests to send an
 * indicator's source to a strategy page's browser. The two handlers that take raw message text
 * parse it as JSON and queue all their work on the control's dispatcher. The other public methods
 * run directly on the calling thread. Every public handler returns early while the editor is not
 * visible. Indicators are looked up in IndicatorConfig first, then matched to tree nodes through
 * FindIndicatorViewModel. UpdateViewModelFromIndicatorModel copies the model's fields onto the
 * matched node.
 */
using CefSharp;
using CefSharp.Wpf;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk.IndicatorCloudModel;
using Weldalio.Sdk.Helper;
using Weldalio.Util;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using Weldalio.UI.Controls;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl;

    /// <summary>
    /// MyLanguageEditor.xaml 的交互逻辑
    /// </summary>
    public partial class MyLanguageEditor : Border, IFuncEditor
    {

        /// <summary>
        /// 指标通过指标广场更改了订阅状态
        /// </summary>
        public void HandleIndicatorSquareInstallChangeEvent(string msgBody)
        {
            // The outer try only covers queuing the work. The returned operation is not awaited,
            // so errors inside the async lambda, including those thrown after an await, are caught
            // only by the inner try.
            try
            {
                this.Dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                    if (string.IsNullOrEmpty(msgBody))
                    {
                        return;
                    }

                    // Messages that arrive while the editor is hidden are dropped, not kept for
                    // later.
                    if (!IsVisible)
                    {
                        return;
                    }

                    var msgObj = JsonHelper.GetJObjectByString(msgBody);

                    if (msgObj is not null)
                    {
                        // All three keys must be present. A message missing any one of them is
                        // ignored, even a removal that would not need the version.
                        if (!(msgObj.ContainsKey("id") && msgObj.ContainsKey("status") && msgObj.ContainsKey("version")))
                        {
                            return;
                        }

                        var indicatorId = msgObj["id"].ToString().Trim();
                        if (string.IsNullOrEmpty(indicatorId))
                        {
                            return;
                        }

                        var status = msgObj["status"].ToString().Trim();

                        // The version is only used when the indicator has to be fetched from the
                        // server below.
                        var indicatorVersion = msgObj["version"].ToString().ValueAsInt32New();


                        //移除了订阅
                        if (status == "-1")
                        {
                            // Status "-1" uninstalls and "1" installs. Any other status does
                            // nothing.
                            await UninstallSquareIndicatorAsync(indicatorId);
                        } else if (status == "1")
                        {
                            // The local config is checked first. A request is made only on a miss,
                            // and a failed request ends handling without any change.
                            IndicatorModel currentMyLangIndicatorModel = IndicatorConfig.GetIndicatorModelById(indicatorId);
                            if (currentMyLangIndicatorModel is null)
                            {
                                currentMyLangIndicatorModel = await IndicatorRequestHelper.RequestSingleIndicatorAsync(indicatorId,
                                    IndicatorCloudEnum.IndicatorTypeEnum.MYLANGUAGE.GetDescription(),
                                    indicatorVersion);

                                if (currentMyLangIndicatorModel is null)
                                {
                                    return;
                                }
                            }

                            // The dictionary is keyed by IndicatorId, so a repeated install
                            // overwrites the earlier entry.
                            IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic[currentMyLangIndicatorModel.IndicatorId] = currentMyLangIndicatorModel;
                            IndicatorConfig.AddIndicatorToCache(currentMyLangIndicatorModel);
                            var indicatorVM =
                                CreateViewModelByIndicatorModel(currentMyLangIndicatorModel);

                            AddToFavouriteList(indicatorVM);

                            //如果只有一个提醒, 那删除提醒.

                            if (_leftBottomRootVM.ChildItems[2].ChildItems.Count == 1 &&
                                _leftBottomRootVM.ChildItems[2].ChildItems[0].IsShowSquareAddTip)
                            {
                                // If the third top-level group holds only a node flagged
                                // IsShowSquareAddTip, that tip is removed before the real category
                                // is added. For example, a group holding just the tip becomes
                                // empty and then receives the new category node.
                                _leftBottomRootVM.ChildItems[2].ChildItems.Clear();
                            }

                            // Categories are matched by exact NodeName. A missing category is
                            // created with IsCloudSync 0 and appended at the end of the group.
                            var categoryNode = _leftBottomRootVM.ChildItems[2].ChildItems
                                .FirstOrDefault(f => f.NodeName == indicatorVM.Category);

                            if (categoryNode is null)
                            {
                                categoryNode = new(indicatorVM.Category, currentMyLangIndicatorModel.IsMain,
                                    currentMyLangIndicatorModel.IndicatorType, true, indicatorVM.Category)
                                {
                                    IsCloudSync = 0
                                };
                                _leftBottomRootVM.ChildItems[2].ChildItems.Add(categoryNode);
                            }
                            categoryNode.ChildItems.Add(indicatorVM);
                            //强制重新切换一下,刷新PropertyGrid
                            if (_lastClickVM != null)
                            {
                                // Re-selecting the last clicked node makes the property grid show
                                // current data.
                                SetCurrentViewModel(_lastClickVM);
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddQuoteExceptionAndLocal(ex, "HandleIndicatorSquareInstallChangeEvent.HandleIndicatorSquareInstallChangeEvent");
                    }
                });
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "HandleIndicatorSquareInstallChangeEvent.HandleIndicatorSquareInstallChangeEvent");
            }
        }

        /// <summary>
        /// push通知通知了指标增删改
        /// </summary>
        public void HandleIndicatorPushEvent(string indicatorCustomData)
        {
            // As in the install handler, the inner try is the one that catches errors raised by
            // the queued async work.
            try
            {
                this.Dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                    if (string.IsNullOrEmpty(indicatorCustomData))
                    {
                        return;
                    }

                    //指标编辑窗口不可见了
                    if (!IsVisible)
                    {
                        return;
                    }

                    GMSIndicatorPushModel model = JsonHelper.DeserializeObjectByString<GMSIndicatorPushModel>(indicatorCustomData);

                    //传过来的消息格式有问题, 不处理
                    if (model is null)
                    {
                        return;
                    }

                    //本客户端产生的消息
                    if (model.ClientId.Equals(IndicatorConfig.CurrentClientIndicatorGuid))
                    {
                        // Messages whose ClientId equals this client's GUID are ignored, so the
                        // client does not process changes it sent itself.
                        return;
                    }

                    // When Version equals the delete code, nothing further happens in this method.
                    // Otherwise only Create messages go on.
                    if (!model.Version.Equals(IndicatorConfig.GMSIndicatorPushDeleteCode))
                    {
                        if (!model.SubType.Equals(IndicatorCloudEnum.IndicatorBussinessTypeEnum.Create.GetDescription()))
                        {
                            return;
                        }

                        // Version 0 is passed here, while the install handler passes the version
                        // taken from its message.
                        var myLanguePackIndicatorModel =
                            await IndicatorRequestHelper.RequestSingleIndicatorAsync(model.MetaId,
                                IndicatorCloudEnum.IndicatorTypeEnum.MYLANGUAGE.GetDescription(), 0);

                        if (myLanguePackIndicatorModel is null)
                        {
                            return;
                        }

                        // Only an indicator marked as uploaded to the square that is also open in
                        // a tab updates anything here. In every other case the message has no
                        // effect.
                        if (myLanguePackIndicatorModel.IsUploadedToSquare)
                        {
                            //广场的指标需要更新指标状态

                            var tabVM =
                                DragTabItemViewModels.FirstOrDefault(f => f.IndicatorId == myLanguePackIndicatorModel.IndicatorId);

                            if (tabVM is null)
                            {
                                return;
                            }

                            tabVM.NodeName = myLanguePackIndicatorModel.Name;
                            tabVM.Description = myLanguePackIndicatorModel.Description;
                            tabVM.IsMainIndicator=myLanguePackIndicatorModel.IsMain;
                            // Attach type mapping: a non-main indicator gives 2. A main indicator
                            // gives 1 when its AttachedType is 1, and 0 otherwise. For example,
                            // IsMain true with AttachedType 3 gives 0.
                            int attachType = 2;
                            if (myLanguePackIndicatorModel.IsMain)
                            {
                                if(myLanguePackIndicatorModel.AttachedType == 1)
                                {
                                    attachType = 1;
                                }
                                else
                                {
                                    attachType = 0;
                                }
                            }
                            tabVM.AttachedType=attachType;
                            tabVM.Digit=myLanguePackIndicatorModel.Digit;
                            tabVM.Category=myLanguePackIndicatorModel.Category;
                            // The tab is set to a non-draft state with no pending source changes.
                            tabVM.IsDraft = false;
                            tabVM.IsUploadToSquare = myLanguePackIndicatorModel.IsUploadedToSquare;
                            tabVM.SourceCodeHasChanged = false;
                        }

                    }
                    }
                    catch (Exception e)
                    {
                        APMLogger.AddQuoteExceptionAndLocal(e, "MylanguageEditor.HandleIndicatorPushEvent");
                    }
                });
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MylanguageEditor.HandleIndicatorPushEvent");
            }
        }

        // 更新审核中指标的状态为已审核
        public void UpdateReviewingIndicatorStatus(string indicatorId)
        {
            // Unlike the two push handlers, this method does not dispatch and runs directly on the
            // calling thread.
            if (!IsVisible)
            {
                return;
            }

            // Only indicators already present in the local config are updated. The node is
            // searched in the open tabs first, then in the first tree group.
            IndicatorModel indicatorModel = IndicatorConfig.GetIndicatorModelById(indicatorId);

            if (indicatorModel is null)
            {
                return;
            }

            LeftTreeViewItemViewModel matchedItemVM = FindIndicatorViewModel(indicatorModel.IndicatorId);

            if (matchedItemVM is null)
            {
                return;
            }

            UpdateViewModelFromIndicatorModel(matchedItemVM, indicatorModel);
        }

        // 将指标参数传回给前端
        public void PassIndicatorValueToFront(string indicatorId)
        {
            // The detail page window is fetched before the visibility check. Either a hidden
            // editor or a missing window ends the call.
            StrategyBacktestingWindow strategyDetailPageWindow =
                StrategyRunWindowManager.Instance.GetStrategyDetailPageWindow();

            if ((!IsVisible) || (strategyDetailPageWindow is null))
            {
                return;
            }

            IndicatorModel indicatorModel = IndicatorConfig.GetIndicatorModelById(indicatorId);
            if (indicatorModel is null)
            {
                return;
            }

            LeftTreeViewItemViewModel indicatorVM = FindIndicatorViewModel(indicatorModel.IndicatorId);
            if (indicatorVM is null)
            {
                return;
            }

            ChromiumWebBrowser browser = strategyDetailPageWindow!.GetBrowser();
            if (browser is null)
            {
                return;
            }

            // Parameters are always fetched for the day period.
            var indicatorParamModels
                = IndicatorParameterManager.Instance.GetIndicatorParamModels(indicatorVM.IndicatorId!, Core.Periods.day);

            string modelStr = JsonHelper.SerializeObjectByModel(indicatorParamModels);
            if (string.IsNullOrEmpty(indicatorVM.SourceCode))
            {
                return;
            }

            // Windows line endings are turned into \n before serializing, so the page receives
            // single-character line breaks.
            string sourceCode = indicatorVM.SourceCode.Replace("\r\n", "\n");

            string nativeDataObj = JsonSerializer.Serialize(
                JsonSerializer.Serialize(new { sourceData = sourceCode, paramData = modelStr, sourceId = indicatorVM.IndicatorId, sourceCodeLang = "mlang" }));
            string script = $"setNativeData('{nativeDataObj}')";
            // The script is sent without waiting, so no result or error from the page comes back
            // here.
            browser.ExecuteScriptAsync(script);
        }

        /// <summary>
        /// An open tab node is returned first, so an indicator that is both in a tab and in the
        /// tree yields the tab node. The tree search covers only the children of each category
        /// under the first top-level group. Null is returned when nothing matches.
        /// </summary>
        private LeftTreeViewItemViewModel FindIndicatorViewModel(string indicatorId)
        {
            var tabVM = DragTabItemViewModels.FirstOrDefault(f => f.IndicatorId == indicatorId);
            if (tabVM != null)
            {
                return tabVM;
            }

            foreach(var item in _leftBottomRootVM.ChildItems[0].ChildItems)
            {
                var matchedItem =
                    item.ChildItems.FirstOrDefault(item => item.IndicatorId == indicatorId);
                if (matchedItem is not null)
                {
                    return matchedItem;
                }
            }

            return null;
        }

        private void UpdateViewModelFromIndicatorModel(LeftTreeViewItemViewModel matchedItemVM,
            IndicatorModel indicatorModel)
        {
            matchedItemVM.NodeName = indicatorModel.Name;
            matchedItemVM.Description = indicatorModel.Description;
            matchedItemVM.IsMainIndicator= indicatorModel.IsMain;
            // This uses the same mapping as the push handler: not main gives 2, main with
            // AttachedType 1 gives 1, and any other main gives 0.
            int attachType = indicatorModel.IsMain ? indicatorModel.AttachedType == 1 ? 1 : 0 : 2;
            matchedItemVM.AttachedType = attachType;
            matchedItemVM.Digit=indicatorModel.Digit;
            matchedItemVM.Category = indicatorModel.Category;
            // IsUploadToSquare is set to true whatever the model holds, whereas the push handler
            // copies the model's flag.
            matchedItemVM.IsUploadToSquare = true;
            matchedItemVM.IsDraft = false;
            matchedItemVM.SourceCodeHasChanged = false;
        }
    }
