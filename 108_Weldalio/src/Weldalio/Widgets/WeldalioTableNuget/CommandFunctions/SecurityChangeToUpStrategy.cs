/*
 * Moves the selected securities to the top of the current block through the self-stock service. It
 * then resets the selection and starts a request, not awaited, for the list and its data so the
 * new order shows. A user-action message naming the block and the moved securities is pushed last.
 * With nothing selected, the command returns at once.
 */
using Weldalio.Context;
using Weldalio.Table;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    internal class SecurityChangeToUpStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "SecurityChangeToTop";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (parameters.SelectedSecurities.Count <= 0)
            {
                return Task.CompletedTask;
            }

            TableServiceProvider.Instance.SelfStockService.MoveSecuritiesToTop(parameters.Block, parameters.SelectedSecurities);

            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            TableRequestInfos tableRequestInfos = new TableRequestInfos() { RequestSecurities = true, RequestData = true, };
            parameters.MenuFunctionHandler?.StartRequestAsync(tableRequestInfos);

            Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()
                .OnUserActionPush($"板块{parameters.Block.id}:{parameters.Block.name}置顶个股[{string.Join("、", parameters.SelectedSecurities)}]", parameters.ViewPanel);

            return Task.CompletedTask;
        }
    }
}
