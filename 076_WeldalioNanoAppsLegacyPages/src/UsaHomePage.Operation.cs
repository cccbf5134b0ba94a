using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class UsaHomePage
    {
        private void AddOperationToGrid(Grid grid, int row, int col)
        {
            this.OperationCefWinform = UsaOperationPanel.AddTo(grid, row, col);
        }
    }
}
