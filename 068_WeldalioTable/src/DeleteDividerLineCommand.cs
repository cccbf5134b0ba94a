/*
 * Removes the first selected security's divider line from the table block's stored list, then
 * redraws. The repository call also queues a delayed cloud upload for the block and raises the
 * change event.
 */
using System.Linq;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;
using System.Threading.Tasks;
namespace Weldalio.Table;

/// <summary>
/// 移除选中证券的分割线
/// </summary>
internal class DeleteDividerLineCommand : ICommandFunctionStrategy
{
    public string FunctionName => "DeleteDividerLine";

    public async Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
    {
        Security security = parameters.SelectedSecurities?.FirstOrDefault();
        if (security == null)
            return;

        //获取 table 组件唯一标识
        var blockId = parameters.Block.id.ToString();
        //移除选中证券的分割线
        DividerLineRepository.Remove(blockId, security.Code.ToString(), security.Market.ToString());
        
        await AddDividerLineCommand.RefreshDividerLines(parameters);
    }
}
