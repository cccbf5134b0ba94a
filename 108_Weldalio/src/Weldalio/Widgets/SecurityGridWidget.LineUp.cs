using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.Widgets.LineUp;

namespace Weldalio.Widgets
{
    // The grid's side of the LineUp header (108 Widgets/LineUp): what its header manager asks of the grid
    // (the members the grid already held: RequestSecurites, ClearSecuritesGrid, ClickShowSchemeWindow,
    // GetCellValue, SetGridColumnWidthByField) and the manager that makes the quote list's column headers.
    public partial class SecurityGridWidget : ISecuritiesGridToHeader, ISecuritiesGridMode, ISetGridColumnWidth
    {
        private HeaderManager _lineUpHeaderManager;

        /// <summary>
        /// The header's display mode; the grids show the visualization header (the one mode named).
        /// </summary>
        public SecuritiesGridType SecuritiesGridMode { get; set; } = SecuritiesGridType.GridVisualization;

        /// <summary>
        /// The quote list (ranged_quote), whose pages are blocks, offers the
        /// data-to-chart windows, which are keyed by the page's block.
        /// </summary>
        public bool SupportDataToChart => weldalio_func == weldalio_function.ranged_quote;

        /// <summary>
        /// The quote list's header manager, made with its first column header (the grid's function is set
        /// by then); it follows the grid's block. Null for the other grids, whose headers stay plain.
        /// </summary>
        private ICreateCustomGridHeader LineUpHeaderManager
        {
            get
            {
                if (!SupportDataToChart)
                {
                    return null;
                }
                if (_lineUpHeaderManager == null)
                {
                    // The header's style and icons are taken from the application's resources.
                    if (Application.Current.TryFindResource("CustomHeaderStyle") == null)
                    {
                        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                        {
                            Source = new Uri("pack://application:,,,/Weldalio;component/108_Weldalio/src/Weldalio/Widgets/LineUp/GridHeaderResources.xaml")
                        });
                    }
                    _lineUpHeaderManager = new HeaderManager(this);
                    // The docked chart's button over the data grid's top right corner; the docked chart follows
                    // the grid's visibility.
                    if (_lineUpHeaderManager.FixedCefChartManager is DataToChart.GridFixedChartManager fixedChart)
                    {
                        _gridLayout.Children.Add(fixedChart.CreateFixedCefChartBtn());
                        if (IsVisible)
                        {
                            _lineUpHeaderManager.SetFixedCefChartVisible(true);
                        }
                        IsVisibleChanged += (sender, e) => _lineUpHeaderManager.SetFixedCefChartVisible((bool)e.NewValue);
                    }
                }
                if (!_block.IsBad)
                {
                    _lineUpHeaderManager.PageBlock = _block;
                }
                return _lineUpHeaderManager;
            }
        }

        /// <summary>
        /// The grid's list through its header filters (the boards and ranges the user set); the filter
        /// manager keeps the whole list for the board counts and the summary row.
        /// </summary>
        private ICollection<Security> FilterByLineUpHeader(ICollection<Security> securities)
        {
            if (_lineUpHeaderManager == null || securities == null)
            {
                return securities;
            }
            return _lineUpHeaderManager.GridHeaderFilterManager.GetSecuritys(securities.ToList());
        }

        void ISecuritiesGridToHeader.HandleClickColumnSorting(CustomGridHeader customGridHeader)
        {
            HandleClickColumnSorting(customGridHeader);
        }

        /// <summary>
        /// A header's sort button (the offline sort): the grid sorts by the header's field in the order the
        /// button shows, from the top, as a header click does.
        /// </summary>
        public void SecurityGridSorting(CustomGridHeader customGridHeader, SortOrder sortOrder)
        {
            if (!(customGridHeader?.Tag is Field field))
            {
                return;
            }
            sort_column_header = customGridHeader;
            sort_field = field;
            sort_order_type = sortOrder;
            TarggerSortingAsync();
        }
    }
}
