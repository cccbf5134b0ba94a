/*
 * Opens the stock-warning window for the first selected security, passing true as the second
 * argument. It does nothing with an empty selection or when TableServiceProvider has no warning
 * service.
 */
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    using Weldalio.Table;
    internal class OpenStockWarnWindowStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "OpenStockWarnWindow";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (parameters.SelectedSecurities.Count > 0)
            {
                TableServiceProvider.Instance.StockWarnService?.OpenStockWarnWindow(parameters.SelectedSecurities.First(), true);
            }
            return Task.CompletedTask;
        }
    }
}
