/*
 * Removes the selected securities from the self block the table is showing. It then pushes a
 * user-action message naming the block id, the block name and the removed securities joined
 * together. Nothing happens when no row is selected, when the block cannot be reached, or when the
 * block is not a self block.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Table;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    internal class DeleteFromCurrentBlockStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "DeleteFromCurrentBlock";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (parameters.SelectedSecurities.Count > 0 && parameters.MenuFunctionHandler?.QuoteService?.Block is { } block && block.IsSelfBlock())
            {
                (TableServiceProvider.Instance.WeldalioContext?.UserBusiness?.SelfBlockManager?.GetSelfBlock(block))?.DeleteSecurities(
                    parameters.SelectedSecurities);
                Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()
                    .OnUserActionPush($"从板块{block.id}:{block.name}删除[{string.Join("、", parameters.SelectedSecurities)}]", parameters.ViewPanel);
            }

            return Task.CompletedTask;
        }
    }
}
