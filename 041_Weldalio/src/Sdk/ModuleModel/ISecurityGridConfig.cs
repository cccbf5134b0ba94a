using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Fixed-layout settings a page gives a grid (a wall screen: fixed rows and font, no resizing,
    /// no scroll bar), and the handler a row's go-to-chart request reaches.
    /// </summary>
    public interface ISecurityGridConfig
    {
        int FixedRowCount { get; set; }

        string FixedFontSizeKey { get; set; }

        double FixedRowHeight { get; set; }

        void SetAlternativeCount(int count);

        void DisableResizeColumns();

        void HideScrollBar();

        void RegistorGotoSecuriyChartingHandler(EventHandler handler);
    }
}
