using Weldalio.Core;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// What the header pieces ask of the securities grid they sit on.
    /// </summary>
    public interface ISecuritiesGridToHeader
    {
        void RequestSecurites();

        void ClearSecuritesGrid();

        void ClickShowSchemeWindow();

        void HandleClickColumnSorting(CustomGridHeader customGridHeader);

        void SecurityGridSorting(CustomGridHeader customGridHeader, SortOrder sortOrder);

        double GetCellValue(Security security, Field field);
    }
}
