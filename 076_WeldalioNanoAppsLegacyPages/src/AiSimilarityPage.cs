/*
 * Shows the stocks listed as similar to the current security, each with a similarity percentage,
 * plus a block list, and falls back to no-result labels when nothing comes back. Setting the
 * security while the page is visible starts DoRequest, which fetches code-to-ratio pairs.
 * DoReqplyReqsecurityHandle resolves those codes to securities, and DoReqplySubReqsecurityHandle
 * fills the grids with rows built by CalcData. Each asynchronous step remembers the security it
 * started for and drops its result if _security changed meanwhile, so a slow reply cannot
 * overwrite a newer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class AiSimilarityPage : UserControl, ISecuritySettable, IGroupable, IModuleGroup, IClawContext
    {
        private Security _security;
        /// <summary>
        /// An equal value is ignored. A new value triggers a request only while the page is
        /// visible, and unlike Set_Security it is not passed on to child widgets.
        /// </summary>
        public Security Security { get { return _security; } set { if (_security == value) return; _security = value; if (Visibility != Visibility.Visible) return; DoRequest(); } }

        /// <summary>
        /// Skips the equality check, so the same security requests again when visible. Content must
        /// be a Grid, and each InLayout Widget child must implement ISecuritySettable, because both
        /// casts are used directly.
        /// </summary>
        public void Set_Security(Security value)
        {
            _security = value;
            foreach (object ctl in (Content as Grid).Children)
            {
                if (ctl is Widget && (ctl as Widget).CastGroup == WidgetGroups.InLayout)
                    (ctl as ISecuritySettable).Security = value;
            }
            if (Visibility != Visibility.Visible)
                return;

            DoRequest();
        }

        public WidgetGroup CastGroup { get; set; }
        public Widget stock_list;
        public Widget block_list;
        public Label NoResultLabel1;
        public Label NoResultLabel2;

        string _componentId;

        /// <summary>
        /// Code and ratio pairs from the latest accepted reply. It is replaced whole only after the
        /// security check passes, and CalcData reads it.
        /// </summary>
        private List<AiSimilaityData> list_data;

        private static Widget create_security_grid_by_collection_id()
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (widget as IGridConf).SetGrid(Weldalio.UI.FontKeys.Smaller);
            (widget as IGridConf).SetHorizontalScrollBarVisibility(false);
            (widget as IFunctionSettable).weldalio_func = weldalio_function.basic_info;
            return widget;
        }

        /// <summary>
        /// 0 shows the block list and hides the second no-result label, 1 does the reverse, and any
        /// other value changes nothing.
        /// </summary>
        private void CollapsLabel(int type)
        {
            if (type == 0)
            {
                block_list.Visibility = Visibility.Visible;
                NoResultLabel2.Visibility = Visibility.Collapsed;
            }
            else if (type == 1)
            {
                block_list.Visibility = Visibility.Collapsed;
                NoResultLabel2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Each child grid must implement IClawContext, since its context is awaited directly.
        /// </summary>
        public async Task<Dictionary<string, Object>> GetPluginContext()
        {
            return new Dictionary<string, Object>
            {
                { "ComponentId", ComponentId },
                { "ComponentName", ComponentName },
                { "共同板块",await (block_list as IClawContext)?.GetPluginContext()},
                { "相似个股",await (stock_list as IClawContext)?.GetPluginContext()},
                { "Description", $"{Security}的AI相似个股" },
            };
        }

        #region IClawContext

        public string ComponentName { get; set; }

        /// <summary>
        /// Created lazily as a new GUID and kept for the life of the instance, so repeated exports
        /// carry the same id.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
        #endregion

        /// <summary>
        /// Runs inside the try of DoReqplyReqsecurityHandle. An exception from CalcData, such as a
        /// ratio that is not a number, therefore ends in that catch and shows the no-result labels.
        /// </summary>
        public void DoReqplySubReqsecurityHandle(SearchLikeSecurityReplyData reply_data)
        {
            RealtimeReplyData cal_data = CalcData(reply_data.securities, list_data);
            (stock_list as ISetStockPoolDataSettable).StockPoolData = cal_data;

            (stock_list as ILocalSecuritiesSettable).local_securities = reply_data.securities;

            if (reply_data.securities.Count == 0)
            {
                stock_list.Visibility = Visibility.Collapsed;
                block_list.Visibility = Visibility.Collapsed;
                NoResultLabel1.Visibility = Visibility.Visible;
                NoResultLabel2.Visibility = Visibility.Visible;
            }
            else
            {
                stock_list.Visibility = Visibility.Visible;
                block_list.Visibility = Visibility.Visible;
                NoResultLabel1.Visibility = Visibility.Collapsed;
                NoResultLabel2.Visibility = Visibility.Collapsed;
            }
        }

        public async Task DoReqplyReqsecurityHandle(InfoServerFileReplyData reply_data)
        {
            // Captured before any await, so both the success path and the catch can tell whether
            // another security was chosen meanwhile.
            Security requested_security = _security;
            try
            {
                string search_data = reply_data.data.ValueAsString();
                // Built fresh and kept only for the security still shown, so CalcData sees this
                // reply's entries alone.
                List<AiSimilaityData> new_list_data = new List<AiSimilaityData>();
                using System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(search_data);
                System.Text.Json.JsonElement root = doc.RootElement;
                List<string> valiable_codes = new List<string>();
                // A root that is not a JSON object makes EnumerateObject throw, which lands in the
                // catch.
                foreach (System.Text.Json.JsonProperty ppt in root.EnumerateObject())
                {
                    string code = ppt.Name;
                    // ToString gives a number's raw text or a string's content, so 0.857 and
                    // "0.857" yield the same ratio text.
                    string value = ppt.Value.ToString();
                    valiable_codes.Add(code);
                    new_list_data.Add(new AiSimilaityData(code, value));
                }
                // Only the codes go to the lookup; the ratios wait in new_list_data until CalcData
                // matches them up.
                DataResponseV2 rsp_v2 = await NewProtocol.DataCenter.RequestFuzzySecurityV2(valiable_codes);
                SearchLikeSecurityReplyData security_data = await Task.Run(() => new SearchLikeSecurityReplyData(rsp_v2));
                // A change of security during either await drops this result, leaving list_data
                // and the grids to the newer request.
                if (requested_security != _security)
                    return;
                list_data = new_list_data;
                DoReqplySubReqsecurityHandle(security_data);

            }
            catch
            {
                // A reply that does not parse, or a failed lookup, shows both no-result labels
                // while its security is still shown.
                if (requested_security != _security)
                    return;
                stock_list.Visibility = Visibility.Collapsed;
                block_list.Visibility = Visibility.Collapsed;
                NoResultLabel1.Visibility = Visibility.Visible;
                NoResultLabel2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Async void, so callers fire it without waiting. Overlapping calls rely on the security
        /// checks so that only the latest one is kept.
        /// </summary>
        private async void DoRequest()
        {
            Security requested_security = Security;
            string stock_code = requested_security.Code.ToString();
            // The query path carrying the code is turned into GBK bytes and then Base64, the form
            // RequestInfoServerFileBase64V2 is given.
            string content = System.Convert.ToBase64String(Encoding.GetEncoding("gbk").GetBytes($"/zx/relevantcode.lua?op=get&code={stock_code}"));
            DataResponseV2 rsp_v2 = await NewProtocol.DataCenter.RequestInfoServerFileBase64V2(content);
            InfoServerFileReplyData reply_data = await Task.Run(() => new InfoServerFileReplyData(rsp_v2));
            // First stale-reply check; DoReqplyReqsecurityHandle checks again after its own
            // lookup.
            if (requested_security != _security)
                return;
            await DoReqplyReqsecurityHandle(reply_data);
        }

        private RealtimeReplyData CalcData(List<Security> securities, List<AiSimilaityData> list_data)
        {
            Dictionary<Security, Dictionary<Field, object>> data_dic = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var data in list_data)
            {
                // Matching is by code text only, so one code can hit securities in several
                // markets.
                var temp_securities = securities.FindAll(i => i.Code.ToString() == data.code);
                foreach (var security in temp_securities)
                {
                    // Inside this loop there is at least one match. A sole match is kept from any
                    // market, while a code matching several securities keeps only the Shanghai or
                    // Shenzhen A-share ones.
                    if (temp_securities.Count <= 1 || security.Market.IsOneOfShanghaiShenzhenStockA() == true)
                    {
                        Dictionary<Field, object> temp_dic = new Dictionary<Field, object>();
                        QuoteField field_ratio = DataModelConstants.GetQuoteField(900010, TradeClass.cash);
                        QuoteField field_add_stock = DataModelConstants.GetQuoteField(900011, TradeClass.cash);

                        // "0.857" becomes 85.7 and then "85.7%".
                        double value = Convert.ToDouble(data.ratio) * 100;
                        temp_dic[field_ratio] = value.ToString("F1") + "%";
                        // This is the page's current Security; no await separates it from the last
                        // check, so it equals the requested one.
                        bool is_add = OverlappedControl.is_add_security(Security, security);
                        temp_dic[field_add_stock] = is_add;
                        // A security reached by a repeated code is overwritten, so the last entry
                        // wins.
                        data_dic[security] = temp_dic;
                    }
                }
            }
            return new RealtimeReplyData(data_dic);
        }

        /// <summary>
        /// Resizes only if the grid is visible at load. It passes the order index for the grid's
        /// board type and whether that index is above -1.
        /// </summary>
        private void stock_list_Loaded(object sender, RoutedEventArgs e)
        {
            if (stock_list.IsVisible == true)
            {
                int order_index = list_head_scheme_manager.instance.GetOrderIndex((stock_list as IBoardTypeSettable).GetBordType());
                (stock_list as IGridConf).Resize(stock_list.ActualWidth, order_index > -1, order_index);
            }
        }

        /// <summary>
        /// Resizes to the event's new width on every change, without the visibility check.
        /// </summary>
        private void stock_list_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int order_index = list_head_scheme_manager.instance.GetOrderIndex((stock_list as IBoardTypeSettable).GetBordType());
            (stock_list as IGridConf).Resize(e.NewSize.Width, order_index > -1, order_index);
        }

        private void block_list_Loaded(object sender, RoutedEventArgs e)
        {
            if (block_list.IsVisible == true)
            {
                int order_index = list_head_scheme_manager.instance.GetOrderIndex((block_list as IBoardTypeSettable).GetBordType());
                (block_list as IGridConf).Resize(block_list.ActualWidth, order_index > -1, order_index);
            }
        }

        private void block_list_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int order_index = list_head_scheme_manager.instance.GetOrderIndex((block_list as IBoardTypeSettable).GetBordType());
            (block_list as IGridConf).Resize(e.NewSize.Width, order_index > -1, order_index);
        }

        /// <summary>
        /// Each run while the page is visible requests data again for the current security.
        /// </summary>
        private void AiSimilarityPage_Loaded(object sende, DependencyPropertyChangedEventArgs re)
        {
            if (IsVisible == true)
            {
                DoRequest();
            }
        }
    }

    /// <summary>
    /// Holds the ratio as raw reply text; it is parsed to a number only in CalcData.
    /// </summary>
    public class AiSimilaityData
    {
        public string code = string.Empty;
        public string ratio = string.Empty;

        public AiSimilaityData(string code, string ratio)
        {
            this.code = code;
            this.ratio = ratio;
        }
    }
}
