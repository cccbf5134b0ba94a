/*
 * Feeds the position grid of the logged-in trading account. When the grid starts, stops or
 * scrolls, it fetches only the visible window of position rows from the trade protocol. It fills
 * calculated fields from a one-off snapshot of latest prices, then subscribes to live quotes for
 * the securities in that window. Each pushed quote is merged into the grid's local row data on the
 * UI dispatcher, and the calculations are redone. The push_jobs list is the state these paths
 * share: each successful query stops and clears the previous subscriptions before adding new ones,
 * so pushes only reach the current window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
namespace Product.B2B
{
  internal class IntradePositionGrid : IntradeBaseGrid
  {
    public override string TradeMenuId
    {
      get { return "165"; }
    }

    protected override string[] SubscribeShareKeys
    {
      get { return new[] { "dxcl", "wtsuccess", "ccupdate" }; }
    }

    /// <summary>
    /// Profit-loss is declared as the only locally calculated field for this grid.
    /// </summary>
    protected override Field[] LocalCalcFields
    {
      get { return new[] { IntradeFields.CalcProfitLoss }; }
    }

    /// <summary>
    /// Only the latest price is used, and the same list goes to the snapshot request, the
    /// subscription and both reply parsers, so their field layouts agree.
    /// </summary>
    private readonly List<QuoteField> QuoteFieldsList = new List<QuoteField>
    {
      QuoteFields.latest
    };

    /// <summary>
    /// Live quote subscriptions for the currently loaded rows; they are stopped and cleared when
    /// the feed stops and before each new subscription.
    /// </summary>
    private List<Weldalio.Core.Protocols.DataPushJob> push_jobs = new List<Weldalio.Core.Protocols.DataPushJob>();

    public IntradePositionGrid(string grid_name)
    {
      CreateIntradePositionGrid(grid_name);
    }

    /// <summary>
    /// Configures the base GridWidget as the position board (board type, local-securities block,
    /// function id and name), then hooks the double-click handler.
    /// </summary>
    private Widget CreateIntradePositionGrid(string grid_name)
    {
      var widget = GridWidget;
      (widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.Intrade_Position, string.Empty));
      (widget as IBlockSettable).block = Blocks.local_securities;
      widget.Name = grid_name;
      (widget as IFunctionSettable).weldalio_func = weldalio_function.intrade_position;
      InitGridClickEventDelegate();
      return widget;
    }

    private void InitGridClickEventDelegate()
    {
      (GridWidget as IIntradeGridMouseEvents).GridMouseDoubleClickDelegate += ChangeTradeDirection;
    }

    /// <summary>
    /// Double-clicking with at least one selected row sets the global trade direction to Sale; a
    /// null or empty selection leaves it unchanged.
    /// </summary>
    private void ChangeTradeDirection(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      var localDatas = (GridWidget as IIntradeGridMouseEvents).GetSeletedLocalItems();
      if (localDatas == null || localDatas.Count == 0)
      {
        return;
      }

      IntradeState.Current.TradeDirection = TradeDirection.Sale;
    }

    protected override void GridVScrollChangedEvent(int position, int total_size)
    {
      // Passing the scroll position makes the query start at the new top row instead of the
      // widget's stored VisibleRowBegin.
      GridQueryFeed(position);
    }

    protected override void GridStopDataFeedEvent()
    {
      push_jobs?.Stop();
      push_jobs.Clear();
    }

    protected override void GridStartDataFeedEvent()
    {
      GridQueryFeed();
    }

    /// <summary>
    /// Steps run in order: logged out clears rows, count and securities; an inactive grid does
    /// nothing; with no visible rows only the total count is fetched. Otherwise rows begin to
    /// begin+count are requested, e.g. begin 20 with 15 visible rows asks for 20 to 35.
    /// </summary>
    private async void GridQueryFeed(int begin = -1)
    {
      var widget = GridWidget;

      if (!IntradeState.Current.IsLogin)
      {
        (widget as IGridQueryCountSettable).TotalRowCount = 0;
        (widget as IIntradeLocalDataSettable).LocalData = null;
        (widget as ILocalSecuritiesSettable).OnlySetSecurities(null);
        return;
      }

      if (!IsActivation)
      {
        return;
      }

      // Explicit request fields win; the displayed column fields are the fallback. HqMarketCode is
      // passed in addition when building the request list.
      var fields = (widget as IIntradeRequestFields).RequestFields;
      if (fields == null || !fields.Any())
      {
        fields = (widget as IFieldsSettable).fields;
      }
      var intrade_fields = IntradeField.GetIntradeFields(fields, IntradeFields.HqMarketCode);

      // The default of -1 means the widget's current first visible row is used.
      if (begin < 0)
      {
        begin = (widget as IGridQueryCountSettable).VisibleRowBegin;
      }

      var count = (widget as IGridQueryCountSettable).VisibleRowCount;
      if (count <= 0)
      {
        var count_response = await IntradeProtocol.Current.RequestPositionCountAsync(LoginAccount);
        var count_item = new PositionInfoItem(count_response);
        if (!count_item.IsBad)
        {
          (widget as IGridQueryCountSettable).TotalRowCount = count_item.Total;
        }
        return;
      }

      var response = await IntradeProtocol.Current.RequestPositionInfoAsync(LoginAccount, begin, begin + count, intrade_fields, "getiteminfo", ForceRefresh);
      var position_item = new PositionInfoItem(response);
      if (position_item.IsBad)
      {
        return;
      }
      // ForceRefresh is cleared only after a good response, so a failed request keeps forcing on
      // the next try.
      ForceRefresh = false;

      // 获取字段值.
      await position_item.LoadPositionInfoData(intrade_fields);

      var secutities = position_item.Securities;

      // Old subscriptions go even when the new page has no securities, so a scroll to an empty
      // page stops all pushes.
      push_jobs?.Stop();
      push_jobs.Clear();

      if (secutities.Any())
      {
        // Duplicates are removed so each security is requested and subscribed once, even if it
        // appears in several position rows.
        var distinct_securities = secutities.Distinct();

        // 获取实时行情.
        var quotes_responses = await NewProtocol.DataCenter.RequestRealtimeV2(distinct_securities, QuoteFieldsList);
        var realtime_response = new RealtimeReplyData(quotes_responses, QuoteFieldsList, null);

        // The snapshot is applied before subscribing, so rows carry calculated values on first
        // display without waiting for a push.
        position_item.Calc(intrade_fields, realtime_response.data);
        quotes_responses.Reset();

        // 订阅行情.
        var push_jobs_tmp = NewProtocol.DataCenter.SubscribeRealtimeV2(distinct_securities, QuoteFieldsList);
        foreach (var job in push_jobs_tmp)
        {
          job.Pushed += on_realtime_pushed;
        }
        push_jobs.AddRange(push_jobs_tmp);
      }

      (widget as IGridQueryCountSettable).TotalRowCount = position_item.Total;
      (widget as IIntradeLocalDataSettable).LocalData = position_item.SecurityFieldsList;
      (widget as ILocalSecuritiesSettable).OnlySetSecurities(secutities);
    }

    /// <summary>
    /// Parses the pushed response right away, then defers the merge to the dispatcher at
    /// ApplicationIdle priority. There each row's quote is merged into its field dictionary, its
    /// calculated fields are recomputed, and the whole set is handed back to the grid. Nothing
    /// happens while no rows are loaded.
    /// </summary>
    private void on_realtime_pushed(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse rsp_v2)
    {
      var widget = GridWidget;
      var local_datas = (widget as IIntradeLocalDataSettable).LocalData;
      if (local_datas == null || local_datas.Count == 0)
      {
        return;
      }

      var fields = (widget as IIntradeRequestFields).RequestFields;
      if (fields == null || !fields.Any())
      {
        fields = (widget as IFieldsSettable).fields;
      }
      // Unlike GridQueryFeed, HqMarketCode is not passed here.
      var intrade_fields = IntradeField.GetIntradeFields(fields);

      var replydata = new GenericSubscribePushData(rsp_v2 as Weldalio.Core.Protocols.DataResponseV2, QuoteFieldsList);

      System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, ((Action)(() =>
      {
        foreach (var item in local_datas)
        {
          var security = item.Key;
          var field_values = item.Value;

          var quote = replydata.find_data_by_security(security);
          IntradeUtility.MergeFieldDictionary(field_values, quote);

          IntradeUtility.Calculate(intrade_fields, security, field_values);
        }

        (widget as IIntradeLocalDataSettable).LocalDataDoSubScribeReply(local_datas);
      })));
    }
  }
}
