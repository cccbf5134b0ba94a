/*
 * Removes the selected securities from the favourites through the self-stock service. It then
 * resets the selection, starts a refresh of the list and data that is not awaited, and pushes a
 * user-action message listing the removed securities. With nothing selected it does nothing.
 */
using Weldalio.Context;
using Weldalio.Table;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.MenuFunctions
{
    internal class DeleteMyFavouriteStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "DeleteMyFavourite";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (parameters.SelectedSecurities.Count > 0)
            {
                TableServiceProvider.Instance.SelfStockService.RemoveRange(parameters.SelectedSecurities);
                // 删除自选股后，选中第一只股票
                parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
                TableRequestInfos tableRequestInfos = new TableRequestInfos() { RequestSecurities = true, RequestData = true, };
                parameters.MenuFunctionHandler?.StartRequestAsync(tableRequestInfos);

                Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()
                    .OnUserActionPush("删除自选股[" + string.Join("、", parameters.SelectedSecurities) + "]", parameters.ViewPanel);
            }

            return Task.CompletedTask;
        }
    }
}
