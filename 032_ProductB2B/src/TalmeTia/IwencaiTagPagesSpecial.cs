using WeldalioDataGrid.Bczz;
using WeldalioDataGrid.Columns;
using WeldalioDataGrid.Managers;
using WeldalioDataGrid.Views;

namespace Product.B2B.TalmeTia
{
    /// <summary>
    /// Uses the base tag pages without changes.
    /// </summary>
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
    }
}
