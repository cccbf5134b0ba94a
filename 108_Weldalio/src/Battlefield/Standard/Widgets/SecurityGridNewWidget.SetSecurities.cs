/*
 * Chooses, for the grid's current block and sort field, where its security list comes from, then
 * hands that list on. Some lists are raised straight through WeldalioRiseSecuritiesEvent. Others
 * are first sorted remotely through NewProtocol.DataCenter, and the reply is wrapped and passed to
 * handle_multistock_request or handle_goto_security_list. All branches read shared widget state:
 * _block, sort_field, sort_order_type, visible_begin, _local_securities and followcode. The
 * China/Hong Kong handler repeats the Hong Kong sort path but writes the reply into the scrollbar
 * and done_realy_data itself.
 */
using Battlefield.Engine;
using Battlefield.Float;
using Battlefield.Nano;
using Battlefield.Nano.skin;
using Battlefield.Standard.Core.Modules;
using Battlefield.Standard.HMF.Framework.Widget;
using Battlefield.Standard.Resource;
using Battlefield.Standard.Resource.android_pb;
using Battlefield.Standard.Resource.Extension;
using Battlefield.Standard.Resource.HMF.Core.App.Tag;
using Battlefield.Standard.Resource.HMF.Core.Manager;
using Battlefield.Standard.Resource.HMF.Core.Plugin;
using Battlefield.Standard.Resource.HMF.Core.Utility;
using Battlefield.Standard.Widgets.Service;
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using HMF;
using HMF.DataCenter;
using HMF.ModuleContract;
using HMF.MVVM;
using HMF.Standard.HMF.Framework.Core;
using HMF.Standard.HMF.Framework.Widget;
using HMF.Standard.Resource;
using HMF.Standard.Resource.Device;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Effects;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        #region SetSecuritiesAsync
        /// <summary>
        /// Tests the block and sort cases as one ordered else-if chain, so the first match wins. A
        /// block listed earlier with a narrower condition shadows its later, general case. For
        /// example, my_favourite with the zero sort field never reaches the my_favourite branch
        /// that sorts remotely.
        /// </summary>
        private async void SetSecuritiesAsync()
        {
            // A bad block or follow code leaves nothing to resolve, so the grid is not touched.
            if (this._block.IsBad || this.followcode.IsBad)
                return;

            // With more than one row selected, the selection itself becomes the list and its first
            // item the follow code. If the selection comes back empty, it falls through to the
            // normal block handling.
            if (data_grid.SelectedItems.Count > 1)
            {
                var result = get_selected_securities();
                if (result.Count > 0)
                {
                    WeldalioRiseSecuritiesEvent(this._block, result, result[0]);
                    return;
                }
            }

            // Asks for a 400-row window that starts 200 rows above the first visible row, floored
            // at zero. With visible_begin 1000 the values are 800 and 1200; with visible_begin 50
            // they are 0 and 400.
            var sortArgs = new SortArgs(Math.Max(0, this.visible_begin - 200), Math.Max(0, this.visible_begin - 200) + 400, this.sort_order_type, this.sort_field);

            // QuoteFields.zero stands for "no sort column", so the favourites are raised in their
            // stored order without a server round trip.
            if (this._block == Blocks.my_favourite && this.sort_field == QuoteFields.zero)
            {
                var my_favourite_securities = await GetSelfSecurities(this._currentSelfStockShowType);
                WeldalioRiseSecuritiesEvent(this._block, my_favourite_securities, this.followcode);
            }
            else if (this._block == Blocks.my_recent && this.sort_field == QuoteFields.zero)
            {
                // Recently viewed securities come from the user's configuration rather than from a
                // block request.
                var securities = UserConfig.Current.securities;
                WeldalioRiseSecuritiesEvent(this._block, securities, this.followcode);
            }
            else if (this._block == Blocks.my_recent && UserConfig.Current.securities.Count > 0)
            {
                var securities = UserConfig.Current.securities;
                try
                {
                    // An exception from the request or from building the reply is swallowed, so
                    // nothing is handed on for this pass. The other try blocks below do the same.
                    var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortArgs);
                    var sortedData = new SortedCollectionReplyData(data, sortArgs);
                    handle_multistock_request(sortedData);
                }
                catch
                { }
            }
            else if (this._block.isBlockStockId && this._local_securities != null && this._local_securities.Count > 0)
            {
                var securities = this._local_securities;
                if (this.sort_field.Equals(QuoteFields.zero))
                {
                    WeldalioRiseSecuritiesEvent(this._block, securities, this.followcode);
                }
                else
                {
                    try
                    {
                        var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortArgs);
                        var sortedData = new SortedCollectionReplyData(data, sortArgs);
                        handle_multistock_request(sortedData);
                    }
                    catch
                    { }
                }
            }
            else if ((this._block == Blocks.local_securities || this.IsStockPool) && this._local_securities != null && this._local_securities.Count > 0)
            {
                var securities = this._local_securities;
                if (sortArgs.sort_by.IsLocal())
                {
                    WeldalioRiseSecuritiesEvent(this._block, securities, this.followcode);
                }
                else
                {
                    try
                    {
                        var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortArgs);
                        var sortedData = new SortedCollectionReplyData(data, sortArgs);
                        handle_multistock_request(sortedData);
                    }
                    catch
                    { }
                }
            }
            else if (this._block == Blocks.my_favourite)
            {
                // The sort covers the whole favourites list, from 0 to its count, instead of the
                // 400-row window around the visible rows.
                var securities = await GetSelfSecurities(this._currentSelfStockShowType);
                var sortedArgs = new SortArgs(0, securities.Count, this.sort_order_type, this.sort_field);

                try
                {
                    var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortedArgs);

                    var sortedData = new SortedCollectionReplyData(data, sortedArgs);
                    handle_multistock_request(sortedData);
                }
                catch
                { }
            }
            else if (this._block == Blocks.china_hongkong_compare && this.sort_field.Equals(QuoteFields.AH_PREMIUM))
            {
                if (this._local_securities == null || this._local_securities.Count <= 0)
                {
                    return;
                }
            }
            else if (this._block == Blocks.jgc || this._block == Blocks.today_focus_block || this._block == Blocks.recent_focus_block)
            {
                if (this._local_securities == null || this._local_securities.Count <= 0)
                    return;

                var block = new Block(this._block.id, this.Name);
                WeldalioRiseSecuritiesEvent(block, this._local_securities, this.followcode);
            }
            else if (this._block == Blocks.china_hongkong_compare && (int)this.sort_field.FieldID > 0)
            {
                // Waits for the shared China/Hong Kong pair list. A null result ends the call.
                var security_list = await Weldalio.Sdk.china_hongkong_compare_data.instance.stock_list;
                if (security_list == null)
                    return;

                // Keeps the fetched pair list as the widget's local list before sorting all of it.
                this._local_securities = security_list;
                var sortedArgs = new SortArgs(0, security_list.Count, this.sort_order_type, this.sort_field);
                try
                {
                    var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(security_list, sortedArgs);
                    var sortedData = new SortedCollectionReplyData(data, sortedArgs);
                    this.handle_multistock_request(sortedData);
                }
                catch
                { }


            }
            else if (this._block == Blocks.china_hongkong_compare && (int)this.sort_field.FieldID < 0)
            {
                // A negative field id marks a column sorted on the Hong Kong side, so only the
                // Hong Kong half of each pair is sent.
                var security_list = await Weldalio.Sdk.china_hongkong_compare_data.instance.stock_list;
                security_list = Weldalio.Sdk.china_hongkong_compare_data.instance.get_hk_security_list(security_list);
                Field sortField = this.sort_field;
                // Maps the negative id back to a real field. Minus latest's id becomes latest, and
                // every other negative id becomes rise_percentage.
                if (sortField.FieldID == (0 - QuoteFields.latest.FieldID))
                {
                    sortField = QuoteFields.latest;
                }
                else
                {
                    sortField = QuoteFields.rise_percentage;
                }
                // Here the window is the visible start plus the viewport size, not the wider
                // window built earlier.
                var sortedArgs = new SortArgs(this.visible_begin, this.manager.portview_size, this.sort_order_type, sortField);
                try
                {
                    var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(security_list, sortedArgs);
                    var sortedData = new SortedCollectionReplyData(data, sortedArgs);
                    this.handle_multistock_request(sortedData);
                }
                catch
                { }
            }
            else if (this._block == Blocks.industry_type)
            {
                // Related securities need a valid current security; without one nothing is
                // requested.
                if (this._security.IsBad || sortArgs.IsBad)
                    return;

                try
                {
                    // Passes zeros for the two numeric arguments and casts sort_field to
                    // QuoteField. The reply is wrapped without sort arguments.
                    var data = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(this._security, 0, 0, this.sort_field as QuoteField, this.sort_order_type);
                    var sortedData = new SortedCollectionReplyData(data);
                    handle_multistock_request(sortedData);
                }
                catch
                { }
            }
            else if (this._block == Blocks.market_type)
            {
                // Only the UK flag picks a market. Otherwise the market stays Bad and the call
                // ends.
                Market market = Markets.Bad;
                if (this.is_uk_market) market = Markets.UKQBYG;
                if (market.IsBad)
                    return;

                try
                {
                    var data = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, this.sort_field, this.sort_order_type);
                    if (data != null)
                    {
                        var StockData = new MarketListReplyData(data);
                        // A market list goes through handle_goto_security_list with false, not
                        // through the sorted-collection handler.
                        this.handle_goto_security_list(StockData.securities, false);
                    }
                }
                catch
                { }
            }
            else
            {
                // The default case asks the server for the block's collection by block id.
                if (sortArgs.IsBad)
                    return;
                var block = new Block(this._block.id, this.Name);
                try
                {
                    // Rebuilds the same 400-row window as sortArgs, built from the same fields.
                    var sortedData = new SortArgs(Math.Max(0, this.visible_begin - 200), Math.Max(0, this.visible_begin - 200) + 400, this.sort_order_type, this.sort_field);
                    var data = await NewProtocol.DataCenter.RequestSortedCollectionV2(block.id, sortedData);
                    var sortedDatac = new SortedCollectionReplyData(data, sortedData);
                    handle_multistock_request(sortedDatac);
                }
                catch
                { }
            }


        }
        #endregion



        #region handle_china_hk_real_remote_data
        /// <summary>
        /// Fetches the Hong Kong side of the pair list and sorts it like the negative field case of
        /// SetSecuritiesAsync. Its own parameters are not used.
        /// </summary>
        async void handle_china_hk_real_remote_data(string arg1, List<QuoteField> arg2)
        {
            var security_list = await Weldalio.Sdk.china_hongkong_compare_data.instance.stock_list;
            security_list = Weldalio.Sdk.china_hongkong_compare_data.instance.get_hk_security_list(security_list);
            Field sortField = this.sort_field;
            if (sortField.FieldID == (0 - QuoteFields.latest.FieldID))
            {
                sortField = QuoteFields.latest;
            }
            else
            {
                sortField = QuoteFields.rise_percentage;
            }
            var sortedArgs = new SortArgs(this.visible_begin, this.manager.portview_size, this.sort_order_type, sortField);
            try
            {
                var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(security_list, sortedArgs);

                var sortedData = new SortedCollectionReplyData(data, sortedArgs);
                // Sizes the scrollbar from the reply's total rather than from the number of rows
                // returned.
                this.set__scrollbar_maxvalue(sortedData.total);
                // Converts the sorted Hong Kong securities back through get_stock_security_list
                // before handing them to done_realy_data.
                this.done_realy_data(Weldalio.Sdk.china_hongkong_compare_data.instance.get_stock_security_list(sortedData.securities));
            }
            catch
            { }
        }
        #endregion
    }
}
