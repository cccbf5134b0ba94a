using System.Linq;
using System.Windows;

namespace Weldalio.Table
{
    /// <summary>
    /// The divider lines the user placed in the shown block (<see cref="DividerLineRepository"/>):
    /// read when the table is loaded or its block changes, when a command adds or deletes one and
    /// when the block's lines change elsewhere (<see cref="DividerLineChangedEvent"/>).
    /// </summary>
    public partial class QuotationTableControl
    {
        private void InitDividerLines()
        {
            Loaded += (sender, e) =>
            {
                DividerLineChangedEvent.Handler -= OnDividerLinesChanged;
                DividerLineChangedEvent.Handler += OnDividerLinesChanged;
                RefreshDividerLines();
            };
            Unloaded += (sender, e) => DividerLineChangedEvent.Handler -= OnDividerLinesChanged;
        }

        private void OnDividerLinesChanged(object sender, DividerLineChangedEventArgs e)
        {
            if (Bussiness?.Block != null && e.BlockId == Bussiness.Block.id.ToString())
            {
                Dispatcher.BeginInvoke(new System.Action(RefreshDividerLines));
            }
        }

        public void RefreshDividerLines()
        {
            // The lines live in the user's folder, which the tables' context gives; without it there are none.
            var shownBlock = Bussiness?.Block;
            var items = shownBlock == null || TableServiceProvider.Instance.WeldalioContext == null
                ? new System.Collections.Generic.List<DividerLineItem>()
                : DividerLineRepository.Load(shownBlock.id.ToString()).Select(line => new DividerLineItem
                {
                    SecurityCode = line.SecurityCode,
                    Market = line.Market,
                    BrushKey = line.BrushKey,
                    Opacity = line.Opacity,
                    LineWidth = line.LineWidth,
                    Label = line.Label,
                    DashLineType = line.DashLineType,
                }).ToList();
            TableView.SetDividerLines(items);
        }
    }
}
