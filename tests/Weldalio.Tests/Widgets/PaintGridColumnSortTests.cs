using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The paint grid's column-sort function (063 ColumnSortFunction, made by the component agent for every grid):
    /// the option watch board's rows are ordered in the grid itself, other blocks are asked for again.
    /// Its entry casts the grid to a Widget (PresentationFramework), so the test starts at its local sort.
    /// </summary>
    public class PaintGridColumnSortTests
    {
        [Fact]
        public void OptionWatchRowsSortByCellValueOrByTimeAndOnlyNewestFirstKeepsPaging()
        {
            var grid = new WatchGrid();
            grid.FilterWatchDataCacheDic[30] = new OptionWatchAssistItemModel { TransactionAmount = 5 };
            grid.FilterWatchDataCacheDic[10] = new OptionWatchAssistItemModel { TransactionAmount = 2 };
            grid.FilterWatchDataCacheDic[20] = new OptionWatchAssistItemModel { TransactionAmount = 9 };
            grid.UnusualAllDisplayedData[30] = new ConcurrentDictionary<uint, IPaintGridCellModel>();
            grid.UnusualAllDisplayedData[30][QuoteFields.open_vol.FieldID] = new Cell { CellFormat = CellValueFormat.Normal };
            var provider = new Provider { SortField = QuoteFields.open_vol, SortOrderType = SortOrder.Ascending };
            Field sortedBy = null;
            grid.ColumnFieldSortedHandler = (field, order) => { sortedBy = field; return Task.CompletedTask; };

            Sort(grid, provider);
            Assert.Equal(new List<long> { 10, 30, 20 }, grid.AllDateTimeList);
            Assert.False(grid.IsCanRequest);
            Assert.False(grid.IsCanUpdate);
            Assert.Same(QuoteFields.open_vol, sortedBy);

            // by time, newest first: the keys themselves, and the grid pages earlier items in again
            grid.UnusualAllDisplayedData.Clear();
            provider.SortField = QuoteFields.TimeStamp;
            provider.SortOrderType = SortOrder.Descending;
            grid.IsCanUpdate = true;
            Sort(grid, provider);
            Assert.Equal(new List<long> { 30, 20, 10 }, grid.AllDateTimeList);
            Assert.True(grid.IsCanRequest);
        }

        [Fact]
        public void LocalListOfAnotherBoardIsAskedForAgain()
        {
            var grid = new WatchGrid { Board = board_type.board_type_industry, GridBlock = Blocks.local_securities };
            grid.LocalSecurities.Add(new Security(Markets.ShanghaiStockA, "600000"));
            var raised = new List<PaintGridEventType>();
            Sort(grid, new Provider { SortField = QuoteFields.open_vol }, (type, sender, e) => raised.Add(type));
            Assert.Equal(PaintGridEventType.LocalSecurityRefreshed, Assert.Single(raised));
            Assert.Empty(grid.AllDateTimeList);
        }

        private static IPaintGridFunction Sort(WatchGrid grid, Provider provider, GridNotifyHostEventHandler host = null)
        {
            var type = typeof(BlockKindExtension).Assembly.GetType("Weldalio.DataVisualization.Component.ColumnSortFunction");
            var function = (IPaintGridFunction)Activator.CreateInstance(type);
            function.SecurityGrid = grid;
            ((IPaintGridDataProvider)function).DataProvider = provider;
            if (host != null)
            {
                function.NotifyHostEvent += host;
            }
            type.GetMethod("LocalSecurititesSorting", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(function, null);
            return function;
        }

        private class Cell : IPaintGridCellModel
        {
            public Field Field => null;
            public Security Security => null;
            public string DisplayText { get; set; }
            public double SourceData { get; set; }
            public CellValueFormat CellFormat { get; set; }
            public string ForegroundBrushKey { get; set; }
            public string BackgroundBrushKey { get; set; }
            public Rect CurrentCellRect { get; set; }
            public bool IsShowMainContractBorder { get; set; }
            public bool IsTextDisabled { get; set; }
            public bool IsBold { get; set; }
            public bool IsUnderLine { get; set; }
        }

        private class Provider : IPaintGridOuterDataProvider
        {
            public int HeaderHeight => 20;
            public double RowHeight => 20;
            public int RowCount { get; set; }
            public int TotalCount { get; set; }
            public int OrderBegin { get; set; }
            public Field SortField { get; set; }
            public SortOrder SortOrderType { get; set; }
            public Field DefaultSortField { get; set; }
            public SortOrder DefaultSortOrderType { get; set; }
            public HashSet<Field> ForbidSortFields { get; } = new HashSet<Field>();
            public List<Field> LocalSortFields { get; } = new List<Field>();
            public List<Field> HeaderOrderedColumns { get; set; }
            public Dictionary<Field, Rect> HeadersDrawArea { get; set; }
            public List<Security> DisplayedDataOrder { get; set; }
            public List<Security> SelectedSecurities { get; set; }
        }

        private class WatchGrid : ISecurityGrid, IBoardTypeSettable, IOptionWatchGridInterface
        {
            public board_type Board = board_type.OptionWatch;
            public string DisplayName { get; set; }
            public string WindowId { get; set; }
            public Block GridBlock { get; set; } = Blocks.OptionWatchAssist;
            public List<Security> DisplayedSecurities { get; set; }
            public RealtimeReplyData ExtraRealtimeData { get; set; }
            public List<Security> LocalSecurities { get; } = new List<Security>();
            public List<Market> LocalMarkets { get; set; }
            public HashSet<int> CurrentFilterTagIndexSet { get; set; }
            public void RequestBlockSecurities(Block block) { }
            public void OutSetLocalSecurities(List<Security> securities) { }
            public void PushStop() { }

            public GridIdentity GetBordType() => Board;
            public void SetBoardType(GridIdentity type) { }
            public void SetDefaultFields(Field field, SortOrder order) { }
            public void ReloadedType(GridIdentity type, IDDtos[] column_array, string action) { }
            public IDDtos[] get_real_array() => null;
            public bool is_need_calc_request_list { get; set; }

            public bool IsCanUpdate { get; set; }
            public int GridDataOrderBegin => 0;
            public List<long> AllDateTimeList { get; set; } = new List<long>();
            public ConcurrentDictionary<long, OptionWatchAssistItemModel> AllWatchDataCacheDic { get; set; }
            public ConcurrentDictionary<long, Security> AllSecurityCacheDic { get; set; }
            public Func<bool, Task> FilterDataHandler { get; set; }
            public Func<Field, SortOrder, Task> ColumnFieldSortedHandler { get; set; }
            public Func<int, bool, Task<bool>> RequestForwardHandler { get; set; }
            public Func<OptionWatchAssistItemModel, bool> IsFeedFilterFunc { get; set; }
            public ConcurrentDictionary<long, OptionWatchAssistItemModel> FilterWatchDataCacheDic { get; set; } = new ConcurrentDictionary<long, OptionWatchAssistItemModel>();
            public ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>> UnusualAllDisplayedData { get; } = new ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>>();
            public bool IsCanRequest { get; set; }
        }
    }
}
