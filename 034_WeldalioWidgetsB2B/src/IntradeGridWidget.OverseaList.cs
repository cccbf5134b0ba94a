/*
 * Loads the stock list from the shared china_hongkong_compare_data instance, has the data center
 * sort it, and passes the sorted securities to handle_goto_security_list. A positive sort field ID
 * sorts the whole list by that field and stores the list in _local_securities. A negative ID maps
 * the list through get_hk_security_list and sorts only the visible window by latest or
 * rise_percentage. A null list, an AH_PREMIUM sort or a zero ID leaves the grid unchanged.
 */
using System;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.CompilerServices;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using Weldalio.Api.Quotes.StockPoolData;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget, Weldalio.Sdk.ModuleModel.ISecuritiesSettable, Weldalio.Sdk.ModuleModel.IFieldsSettable, Weldalio.Sdk.ModuleModel.ISecurityCastable, Weldalio.Sdk.ModuleModel.IBlockSettable, Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, Weldalio.Sdk.ModuleModel.IMarketSupportable,
		Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.ILocalSecuritiesSettable, Weldalio.Sdk.IIntradeBoardTypeSettable, Weldalio.Sdk.ModuleModel.IBelongsLocation, Weldalio.Sdk.ModuleModel.IConstituentStock, Weldalio.Sdk.ModuleModel.IGridConf, Weldalio.Sdk.ModuleModel.ISecondCastGroup, Weldalio.Sdk.ModuleModel.IIndexSettable, Weldalio.Sdk.ModuleModel.IScollToSpecifyIndex, Weldalio.Sdk.ModuleModel.IMainAndFollow, Weldalio.Sdk.ModuleModel.ISetStockPoolDataSettable, Weldalio.Sdk.ModuleModel.IShanghaiFuturesGettabe, IWeekEventLanguage, Weldalio.Sdk.IIntradeLocalDataSettable, Weldalio.Sdk.ModuleModel.ISecuritiesChangedable, Weldalio.Sdk.ModuleModel.IGotoMainWindow,
		Weldalio.Sdk.ModuleModel.IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, Weldalio.Sdk.ModuleModel.ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
    public async Task get_local_securities_oversea()
		{
			var list = await china_hongkong_compare_data.instance.stock_list;
			if (list != null && !this.sort_field.Equals(QuoteFields.AH_PREMIUM))
			{
				// FieldID is cast to int, so IDs built by unsigned negation (0u minus an ID) read
				// as negative and take the second branch.
				if ((int)this.sort_field.FieldID > 0)
				{
					this._local_securities = list;
					// The request covers the whole list, from index 0 for list.Count entries, not
					// just the visible rows.
					SortArgs sort_args = new SortArgs(0, list.Count, this.sort_order_type, this.sort_field, ExcludeOption.NONE, null, ExcludeBlockIds.None);
					var sort_data = await Sdk.NewProtocol.DataCenter.RequestSortedSecuritiesV2(list, sort_args);
					var sorted_lists = new SortedCollectionReplyData(sort_data, new SortArgs(0, 0, sort_order_type, sort_field, ExcludeOption.NONE, null, ExcludeBlockIds.None));
					
					handle_goto_security_list(sorted_lists.securities, true);
				}
				else if ((int)this.sort_field.FieldID < 0)
				{
					// 改变排序字段
					list = china_hongkong_compare_data.instance.get_hk_security_list(list);
					Field sortfield = sort_field;
					// Unsigned negation wraps: for an ID of 5, 0u - 5 is 4294967291, which is -5
					// as an int. The negated latest ID sorts by latest, and every other negative
					// ID falls back to rise_percentage.
					if (sortfield.FieldID == (0u - QuoteFields.latest.FieldID))
					{
						sortfield = QuoteFields.latest;
					}
					else
					{
						sortfield = QuoteFields.rise_percentage;
					}
					
					// Only the viewport is requested, starting at visible_begin for portview_size
					// rows, and _local_securities is not updated in this branch.
					SortArgs sort_args = new SortArgs(visible_begin, (int)manager.portview_size, sort_order_type, sortfield, ExcludeOption.NONE, null, ExcludeBlockIds.None);
					var sort_data = await Sdk.NewProtocol.DataCenter.RequestSortedSecuritiesV2(list, sort_args);
					// The reply is tagged with the original sort_field, not the substituted one.
					var sorted_lists = new SortedCollectionReplyData(sort_data, new SortArgs(0, 0, sort_order_type, sort_field, ExcludeOption.NONE, null, ExcludeBlockIds.None));
					handle_goto_security_list(sorted_lists.securities, true);
				}
			}
		}
    }
}
