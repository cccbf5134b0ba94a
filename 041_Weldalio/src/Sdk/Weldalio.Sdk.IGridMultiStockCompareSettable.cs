/*
 * Comparison grid contract: column-by-row sizing, security updates, a display name and WPF
 * key-down handling.
 */
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface IGridMultiStockCompareSettable
    {
        void SetColumnAndRow(int col, int row);
        void UpdateSecurity(Security security);
        string DisplayName { get; }
        void OnKeyDownHappend(System.Windows.Input.KeyEventArgs e);
    }
}
