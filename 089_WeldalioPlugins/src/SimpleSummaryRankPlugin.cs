/*
 * Shows a summary ranking configured entirely by SimpleSummaryRankArgs. The constructor copies the
 * sort field and order into the base class, builds code, name and price columns, adds the caller's
 * special column and then calls Refresh. The column list does not change after construction and
 * reaches the base class through _dataColumns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins
{
    internal class SimpleSummaryRankPlugin : BaseSummaryRank<SummaryRankMTOptions, SummaryRankMTGeneralSettings, SummaryRankMTSecureSettings>
    {
        List<RankDataColumn> _specialColumns;

        public SimpleSummaryRankPlugin(SimpleSummaryRankArgs args) : base(args.Director, args.PluginGuid)
        {
            _sortField = args.SortField;
            _sortOrder = args.SortOrder;
            _specialColumns = new List<RankDataColumn>()
            {
                new RankDataColumn(SecurityCode, typeof(SecurityRankItemDataValue)){ Name="代码", Field=QuoteFields.full_code, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Left, TextAlignment=TextAlignment.Left },
                new RankDataColumn("SecurityName", typeof(SecurityRankItemDataValue)){ Name="名称", Field=QuoteFields.security_name, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Left, TextAlignment=TextAlignment.Left },
                new RankDataColumn("SecurityPrice", typeof(SecurityRankItemDataValue)){ Name="现价", Field=QuoteFields.latest, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Right, TextAlignment=TextAlignment.Right },
            };
            // The special column always comes last. For example, the rise director's args give
            // four columns: code, name, price, rise.
            _specialColumns.Add(args.SpecialColumn);
            // Called last, once the sort settings and all columns are in place.
            Refresh();
        }

        protected override List<RankDataColumn> _dataColumns => _specialColumns;
    }
}
