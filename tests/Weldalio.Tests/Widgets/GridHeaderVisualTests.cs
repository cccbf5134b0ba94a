using System;
using Weldalio.Core;
using Weldalio.Sdk.LineUp;
using Weldalio.Widgets.LineUp;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The grid header's chart menu (LineUp HeaderVisualManager, made by HeaderManager for a grid's
    /// header): a column's choice is kept per field, and the menu's names are the ones the cell
    /// drawer (041 GridCellVisual) draws.
    /// </summary>
    public class GridHeaderVisualTests
    {
        [Fact]
        public void HeaderMenuChoiceIsKeptPerFieldInTheCellDrawersTypes()
        {
            var type = typeof(IGridHeaderVisualManager).Assembly.GetType("Weldalio.Widgets.LineUp.HeaderVisualManager");
            var manager = (IGridHeaderVisualManager)Activator.CreateInstance(type, new object[] { null, null });

            Assert.Equal(VisualMenuType.None, manager.GetHeaderConfigByField(QuoteFields.latest));

            manager.SetHeaderConfigByField(QuoteFields.latest, VisualMenuType.BarChart);
            manager.SetHeaderConfigByField(QuoteFields.rise_percentage, VisualMenuType.GraphChart);
            Assert.Equal(VisualMenuType.Histogram, manager.GetHeaderConfigByField(QuoteFields.latest));
            Assert.Equal(VisualMenuType.DigitalHistogram, manager.GetHeaderConfigByField(QuoteFields.rise_percentage));

            manager.CellShowOrHideHistogram(QuoteFields.latest, false);
            Assert.Equal(VisualMenuType.None, manager.GetHeaderConfigByField(QuoteFields.latest));
            Assert.Equal(new[] { QuoteFields.latest.FieldID, QuoteFields.rise_percentage.FieldID }, manager.GetAllVisualHeader());
        }
    }
}
