/*
 * Removes the first selected security from blocks through TableStaticFunction.RemoveFromBlocks. It
 * then resets the table's selection and starts a request for both the security list and its data,
 * so the table reflects the change. Only the first selected security is passed on, and an empty
 * selection does nothing.
 */
using Weldalio.Context;
using Weldalio.Table;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    internal class RemoveFromBlocksStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "RemoveFromBlocks";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (parameters.SelectedSecurities.Count == 0)
            {
                return Task.CompletedTask;
            }

            TableStaticFunction.RemoveFromBlocks(parameters.SelectedSecurities.First(), parameters.ViewPanel);
            // 板块变化后，可能当前股票不存在，需要重新选择股票
            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();

            TableRequestInfos tableRequestInfos = new TableRequestInfos() { RequestSecurities = true, RequestData = true, };
            parameters.MenuFunctionHandler?.StartRequestAsync(tableRequestInfos);

            return Task.CompletedTask;
        }
    }
}
