using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// The host's table functions that lead out of the table (the host registers its implementation
    /// through TableInternalInstance.InitConvert): a double-clicked row opens its quotation page.
    /// </summary>
    public interface ITableBussinessFunction
    {
        void GoToQuotationPage(TableFunctionParameter parameters);
    }
}
