/*
 * Serves JavaScript calls from an embedded Chromium page that manages table header schemes and
 * chart event hooks. Each public method reads its arguments and its success or error callback from
 * the JS parameter object through cefWebCenter. The scheme methods then act on
 * list_head_scheme_manager or NewProtocol.GroupHeader, most of them after resolving the id through
 * _mappingSchemeId. The two header readers turn IDDtos into WebFieldInfo entries, set unsupported
 * quote columns aside in an UnSupportHeadCache keyed per board type or scheme, and answer with a
 * JSON array. The browser's user_data supplies the HeadSchemeInfo or chart key each call depends
 * on.
 */
using CefSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor;
using Weldalio.Indicator;
using Weldalio.Sdk.Apm;
using Weldalio.Table.BaseModel;
using AppEntry = Weldalio.Sdk.ApplicationCore;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Answers the page with the default column list for the board held in this browser's
        /// HeadSchemeInfo. Any self-stock board type is folded into selfstock_type first. All of
        /// them therefore share one default set, one ClearFilters key and one unsupported-column
        /// cache entry.
        /// </summary>
        public void getDefaultTableHeaderItems(object jsParam)
        {
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");

            // Expects the browser to carry a HeadSchemeInfo as user_data; the cast gives null for
            // any other object.
            var info = m_CefWinformBrowser.user_data as HeadSchemeInfo;
            var webType = info.type;
            if (list_head_scheme_manager.instance.IsSelfStockBoardType(webType))
            {
                webType = GridBoardTypes.selfstock_type.ToString();
            }

            List<IDDtos> dtos;
            if (webType == GridBoardTypes.strategy_stock_pool_type.ToString())
            {
                // A strategy stock pool prefers the defaults of its own block and falls back to
                // the system items of its board type when those are null or empty.
                dtos = list_head_scheme_manager.instance.GetDefaultBlockItems(info.BlockId);
                if (dtos == null || !dtos.Any())
                {
                    dtos = list_head_scheme_manager.instance.GetSystemItemsDefs(info.Identity.BoardType.Value);
                }
            }
            else if (webType == GridBoardTypes.block_sameCol_type.ToString())
            {
                // A same-column block reuses the self-stock system items whatever its own board
                // type is.
                dtos = list_head_scheme_manager.instance.GetSystemItemsDefs(GridBoardTypes.selfstock_type);
            }
            else
            {
                dtos = list_head_scheme_manager.instance.GetSystemItemsDefs(info.Identity.BoardType.Value);
            }

            // ClearFilters receives the same key the unsupported-column cache is stored under
            // below.
            ClearFilters(webType);
            var fieldInfos = new List<WebFieldInfo>();
            // index counts every dto, skipped or not, so it records positions in the full list
            // rather than in fieldInfos.
            var index = 0;
            var unSupportHeadCache = new UnSupportHeadCache();
            foreach (var idDtose in dtos)
            {
                var _fieldInfo = new WebFieldInfo();
                var view_id = idDtose.ID;
                // An iWenCai column with a positive IwcId is reported, and checked against
                // UnSurportIds, by that id instead of ID.
                if (idDtose.IWenCaiData is {IwcId: > 0}) view_id = idDtose.IWenCaiData.IwcId;

                if (idDtose.Type is IDDtosTypes.hq or IDDtosTypes.unknow)
                {
                    // Only hq and unknow columns can be set aside: an id of 0 or one listed in
                    // UnSurportIds is remembered with its position. For dtos A, B(ID 0), C, B is
                    // stored at index 1 and fieldInfos ends up holding only A and C.
                    if (view_id == 0 || list_head_scheme_manager.UnSurportIds.Contains((uint) view_id))
                    {
                        unSupportHeadCache.FilterFieldsIndex[view_id] = index++;
                        unSupportHeadCache.FilterIDDtos.Add(idDtose);
                        continue;
                    }
                }

                // These base keys are written for every kept column; the type-specific blocks
                // below add keys or overwrite them.
                _fieldInfo[_id] = view_id.ToString();
                _fieldInfo[_name] = idDtose.FieldName;
                _fieldInfo[_width] = idDtose.WeldalioWidth;
                _fieldInfo[_fieldType] = idDtose.Type.ToString();
                if (idDtose.Type == IDDtosTypes.iwc)
                {
                    _fieldInfo[_indexName] = idDtose.IWenCaiData.IndexShowName;
                    _fieldInfo[_displayName] = idDtose.IWenCaiData.ShowName;
                    _fieldInfo[_timestamp] = idDtose.IWenCaiData.TimeStamp;
                    _fieldInfo[_index] = idDtose.IWenCaiData.ChunkIndex;
                    _fieldInfo[_chunk] = idDtose.IWenCaiData.Chunk;
                }

                if (idDtose.Type == IDDtosTypes.telsatix)
                {
                    _fieldInfo[_indexName] = idDtose.TelsaTixData.IndexName;
                    _fieldInfo[_showName] = idDtose.TelsaTixData.ShowName;
                    _fieldInfo[_displayName] = idDtose.TelsaTixData.DisplayName;
                    // Telsatix columns always send an empty timestamp.
                    _fieldInfo[_timestamp] = string.Empty;
                    _fieldInfo[_dataId] = idDtose.TelsaTixData.DataId;
                    _fieldInfo[_width] = idDtose.WeldalioWidth;
                }

                if (idDtose.Type == IDDtosTypes.DataAPI)
                {
                    // DataAPI columns receive the same id string that was already written to _id.
                    FillDataApiWebInfo(_fieldInfo, idDtose, view_id.ToString());
                }

                index++;
                fieldInfos.Add(_fieldInfo);
            }

            // The cache entry is written only when at least one column was set aside.
            if (!unSupportHeadCache.IsEmpty())
            {
                _unSupportHeadCache[webType] = unSupportHeadCache;
            }

            var jsonText = JsonSerializer.Serialize(fieldInfos);
            // If the page has dropped or disposed its success callback, the JSON is built but not
            // delivered.
            if (success != null && !success.IsDisposed)
                success.ExecuteAsync(jsonText);
        }

        /// <summary>
        /// Applies the same conversion to a named scheme: the id from the page is mapped, its
        /// details come from GetSchemeDetails, and the cache is keyed by scheme id instead of board
        /// type. Unlike the default path, IwcId never replaces the id, and an hq or unknow column
        /// with an empty FieldName is also set aside.
        /// </summary>
        public void getCurSchemeDetail(object jsParam)
        {
            var info = m_CefWinformBrowser.user_data as HeadSchemeInfo;
            var schemeId = cefWebCenter.get_instance().getStringProperty(jsParam, _schemeId);
            if (_mappingSchemeId.TryGetValue(schemeId, out var value))
            {
                schemeId = value;
            }

            var dtos = GetSchemeDetails(schemeId, info);
            var error = cefWebCenter.get_instance().getCallbackProperty(jsParam, "error");
            // With no details the error callback gets a fixed message and nothing else runs, so
            // ClearFilters is not called for this id.
            if (dtos == null)
            {
                if (error != null && !error.IsDisposed)
                    error.ExecuteAsync("can't find the scheme detail");
                return;
            }

            ClearFilters(schemeId);
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");

            var fieldInfos = new List<WebFieldInfo>();
            var unSupportHeadCache = new UnSupportHeadCache();
            var index = 0;
            foreach (var idDtose in dtos)
            {
                var _fieldInfo = new WebFieldInfo();
                var viewIndex = idDtose.ID;
                if (idDtose.Type is IDDtosTypes.hq or IDDtosTypes.unknow)
                {
                    // The empty-FieldName check applies only here, not in
                    // getDefaultTableHeaderItems.
                    if (viewIndex == 0 || list_head_scheme_manager.UnSurportIds.Contains((uint)viewIndex) || string.IsNullOrEmpty(idDtose.FieldName))
                    {
                        unSupportHeadCache.FilterFieldsIndex[viewIndex] = index++;
                        unSupportHeadCache.FilterIDDtos.Add(idDtose);
                        continue;
                    }
                }

                if (idDtose.Type == IDDtosTypes.iwc)
                {
                    _fieldInfo[_indexName] = idDtose.IWenCaiData.IndexShowName;
                    _fieldInfo[_displayName] = idDtose.IWenCaiData.ShowName;
                    _fieldInfo[_timestamp] = idDtose.IWenCaiData.TimeStamp;
                    _fieldInfo[_index] = idDtose.IWenCaiData.ChunkIndex;
                    _fieldInfo[_chunk] = idDtose.IWenCaiData.Chunk;
                    _fieldInfo[_width] = idDtose.WeldalioWidth;
                    _fieldInfo[_id] = viewIndex.ToString();
                    _fieldInfo[_fieldType] = IDDtosTypes.iwc.ToString();
                }
                else if (idDtose.Type == IDDtosTypes.telsatix)
                {
                    _fieldInfo[_indexName] = idDtose.TelsaTixData.IndexName;
                    _fieldInfo[_showName] = idDtose.TelsaTixData.ShowName;
                    _fieldInfo[_displayName] = idDtose.TelsaTixData.DisplayName;
                    _fieldInfo[_timestamp] = string.Empty;
                    _fieldInfo[_dataId] = idDtose.TelsaTixData.DataId;
                    _fieldInfo[_width] = idDtose.WeldalioWidth;
                    _fieldInfo[_fieldType] = IDDtosTypes.telsatix.ToString();
                    _fieldInfo[_id] = viewIndex.ToString();
                }
                else if (idDtose.Type == IDDtosTypes.DataAPI)
                {
                    FillDataApiWebInfo(_fieldInfo, idDtose, viewIndex.ToString());
                }
                else
                {
                    // Any remaining type, including an unknow column that passed the filter, is
                    // sent with field type hq.
                    _fieldInfo[_id] = idDtose.ID.ToString();
                    _fieldInfo[_name] = idDtose.FieldName;
                    _fieldInfo[_width] = idDtose.WeldalioWidth;
                    _fieldInfo[_fieldType] = IDDtosTypes.hq.ToString();
                }
                
                fieldInfos.Add(_fieldInfo);
                index++;
            }

            if (!unSupportHeadCache.IsEmpty())
            {
                _unSupportHeadCache[schemeId] = unSupportHeadCache;
            }

            var jsonText = JsonSerializer.Serialize(fieldInfos);
            if (success != null && !success.IsDisposed)
                success.ExecuteAsync(jsonText);
        }

        /// <summary>
        /// A scheme that is still 未保存 or is a default is sent as a whole through AddScheme, and
        /// newName is not passed there. Any other scheme is renamed by id. When no scheme matches
        /// the id, nothing is sent, yet success still resolves with true.
        /// </summary>
        public async void modifySchemeInfo(object jsParam)
        {
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");
            var schemeId = cefWebCenter.get_instance().getStringProperty(jsParam, _schemeId);
            var newName = cefWebCenter.get_instance().getStringProperty(jsParam, "newname");
            if (_mappingSchemeId.TryGetValue(schemeId, out var value))
            {
                schemeId = value;
            }

            var scheme = list_head_scheme_manager.instance.GetSchemeById(schemeId);
            if (scheme != null)
            {
                if (scheme.SchemePreviewState == SchemePreviewStates.未保存 || scheme.IsDefault)
                {
                    await NewProtocol.GroupHeader.AddScheme(scheme);
                }
                else
                {
                    await NewProtocol.GroupHeader.ReNameHeadGroup(schemeId, newName);
                }
            }

            if (success != null && !success.IsDisposed)
                await success.ExecuteAsync(true);
        }

        /// <summary>
        /// Removes the mapped id when an entry exists, otherwise the id as sent. Success resolves
        /// with true once the removal task completes.
        /// </summary>
        public async void deleteScheme(object jsParam)
        {
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");
            var schemeId = cefWebCenter.get_instance().getStringProperty(jsParam, _schemeId);
            if (_mappingSchemeId.TryGetValue(schemeId, out var value))
            {
                await NewProtocol.GroupHeader.RemoveScheme(value);
            }
            else
            {
                await NewProtocol.GroupHeader.RemoveScheme(schemeId);
            }

            if (success != null && !success.IsDisposed)
                await success.ExecuteAsync(true);
        }

        /// <summary>
        /// Runs the save on the application dispatcher. A non-self-stock scheme's identity yields a
        /// view and a layout, and whichever of them exists is saved as a view or a page. A
        /// self-stock id is recorded as in use through the protocol for the my_favourite block, or
        /// stored per block id for any other block.
        /// </summary>
        public async void saveScheme(object jsParam)
        {
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");
            var schemeId = cefWebCenter.get_instance().getStringProperty(jsParam, _schemeId);
            if (_mappingSchemeId.TryGetValue(schemeId, out var value))
            {
                schemeId = value;
            }
            // The returned task is awaited, so the save calls have finished before success fires.
            var saveTask = await ((AppEntry)Application.Current).Dispatcher.InvokeAsync(new Func<Task>(async () =>
            {
                if (!list_head_scheme_manager.instance.IsSelfStockBoardType(schemeId))
                {
                    var scheme = list_head_scheme_manager.instance.GetSchemeById(schemeId);
                    var (view, layout) = list_head_scheme_manager.instance.GetCategoriesByIdebtity(scheme.Identity);
                    if (view != null)
                    {
                        await NewProtocol.GroupHeader.TableSaveView(scheme.Identity.Name, scheme.Identity.Category, view.ID,
                                                                    scheme.Category);
                    }

                    if (layout != null)
                    {
                        await NewProtocol.GroupHeader.TableSavePage(scheme.Identity.Name, scheme.Identity.Category, scheme.ID, layout.ID);
                    }
                }
                else
                {
                    var info = m_CefWinformBrowser.user_data as HeadSchemeInfo;
                    if (info.BlockId == Blocks.my_favourite.id)
                    {
                        await NewProtocol.GroupHeader.SetInUsedId(schemeId).ConfigureAwait(false);
                    }
                    else
                    {
                        list_head_scheme_manager.instance.SetBlockSchemeId(info.BlockId, schemeId);
                    }
                }
            }));
            // A failure inside the dispatched work surfaces here, is logged to APM under this
            // method's name, and the page then gets no success callback.
            try
            {
                await saveTask;
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(Util_cef_dispatch), Business = nameof(saveScheme) }, e);
                return;
            }
            if (success != null && !success.IsDisposed)
                await success.ExecuteAsync(true);
        }

        /// <summary>
        /// Switches this browser to a self-stock scheme. info.type takes the id, and
        /// getDefaultTableHeaderItems reads it on its next call. The id is then recorded as in use
        /// as in saveScheme, except that SetBlockSchemeId gets an extra true argument. An id that
        /// is not a self-stock board type changes nothing.
        /// </summary>
        public async void useCurrentScheme(object jsParam)
        {
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");
            var schemeId = cefWebCenter.get_instance().getStringProperty(jsParam, _schemeId);
            if (_mappingSchemeId.TryGetValue(schemeId, out var value))
            {
                schemeId = value;
            }

            var info = m_CefWinformBrowser.user_data as HeadSchemeInfo;
            // BeginInvoke runs an async Action, so the awaited operation completes once the lambda
            // reaches its first pending await. Success can therefore resolve before SetInUsedId
            // has finished.
            await ((AppEntry)Application.Current).Dispatcher.BeginInvoke(new Action(async () =>
            {
                if (list_head_scheme_manager.instance.IsSelfStockBoardType(schemeId))
                {
                    info.type = schemeId; 
                    if (info.BlockId == Blocks.my_favourite.id)
                    {
                        await NewProtocol.GroupHeader.SetInUsedId(schemeId).ConfigureAwait(false);
                    }
                    else
                    {
                        list_head_scheme_manager.instance.SetBlockSchemeId(info.BlockId, schemeId, true);
                    }
                }
            }));

            if (success != null && !success.IsDisposed)
                await success.ExecuteAsync(true);
        }

        /// <summary>
        /// Moves the scheme to the position sent by the page. The id is passed on as received, with
        /// no _mappingSchemeId lookup.
        /// </summary>
        public async void setSchemePosition(object jsParam)
        {
            var success = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");
            var schemeId = cefWebCenter.get_instance().getStringProperty(jsParam, _schemeId);
            var position = cefWebCenter.get_instance().getProperty<int>(jsParam, "position");
            await NewProtocol.GroupHeader.ChangeOrderAsync(schemeId, position);
            if (success != null && !success.IsDisposed)
                await success.ExecuteAsync(true);
        }

        /// <summary>
        /// Maps ids sent by the page to the ids used by list_head_scheme_manager and the protocol.
        /// An id without an entry is used unchanged.
        /// </summary>
        private Dictionary<string, string> _mappingSchemeId = new();




        /// <summary>
        /// Invoke blocks the calling thread until the browser control has taken focus on the UI
        /// thread; the argument is ignored.
        /// </summary>
        public void setFocus(object dic = null)
        {
            ((AppEntry)Application.Current).Dispatcher.Invoke(() => { m_CefWinformBrowser.webBrowser.Focus(); });
        }

        /// <summary>
        /// Forwards the page's request, together with the chart key held in user_data, only while
        /// the browser exists and is visible. Requests from a hidden browser are dropped, and
        /// exceptions are logged to APM instead of reaching the caller.
        /// </summary>
        public void requestChartData(dynamic dic = null)
        {
            try
            {
                if (m_CefWinformBrowser != null && m_CefWinformBrowser.IsVisible)
                {
                    m_CefWinformBrowser.request_chartdata_function(m_CefWinformBrowser.user_data as string, dic);
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo {WidgetName = nameof(Util_cef_dispatch), Business = nameof(requestChartData)}, e);
            }
        }

        /// <summary>
        /// Stores the page's success callback for an event type. Nothing is stored when the
        /// callback is missing or disposed, and exceptions are logged to APM.
        /// </summary>
        public void registerEventExNotify(dynamic dic = null)
        {
            try
            {
                CefSharp.IJavascriptCallback success = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                if (success != null && !success.IsDisposed)
                {
                    long type = cefWebCenter.get_instance().getProperty<long>(dic, "type");
                    // Type 26 is kept under a shared key, so registering again replaces the earlier
                    // callback; other types (a chart page's 21/22) are keyed by this browser's user_data.
                    if (type == 26)
                    {
                        DicCefCallback[$"RegisterEventExNotify_{type}"] = success;
                    }
                    else
                    {
                        // The list is replaced rather than appended to, so only the latest
                        // callback per key remains. With user_data "k1" and type 21 the key is
                        // "k1_21". When user_data is not a string, the key becomes "_21".
                        cefWebCenter.get_instance().EventCallbackRegistors[(m_CefWinformBrowser.user_data as string) + "_" + type] = new List<CefSharp.IJavascriptCallback> { success };
                    }
                }
            }
            catch(Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(Util_cef_dispatch), Business = nameof(registerEventExNotify) }, e);
            }
        }

        /// <summary>
        /// Returns at once unless user_data is a non-empty string. Otherwise it reads the success
        /// callback and, when that is usable, the cefparams value; exceptions are logged to APM.
        /// </summary>
        public void unRegisterEventExNotify(dynamic dic = null)
        {
            try
            {
                var schemeId = m_CefWinformBrowser.user_data as string;
                if (schemeId == null || schemeId == string.Empty)
                {
                    return;
                }

                CefSharp.IJavascriptCallback success = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                if (success != null && !success.IsDisposed)
                {
                    long cefParams = cefWebCenter.get_instance().getProperty<long>(dic, "cefparams");
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(Util_cef_dispatch), Business = nameof(unRegisterEventExNotify) }, e);
            }
        }
    }
}
