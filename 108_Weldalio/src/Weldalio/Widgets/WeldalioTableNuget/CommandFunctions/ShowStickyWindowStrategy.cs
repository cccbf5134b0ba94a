/*
 * Command strategy named ShowStickyWindow that opens the sticky-note window for the first selected
 * security, or null, with a callback that re-requests securities and data; it completes without
 * awaiting that callback.
 */
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Table;
using System.Linq;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    class ShowStickyWindowStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "ShowStickyWindow";
        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            TableStaticFunction.ShowStickyWindow(parameters.SelectedSecurities?.FirstOrDefault(), () =>
            {
                return parameters.MenuFunctionHandler.StartRequestAsync(new TableRequestInfos() { RequestSecurities = true, RequestData = true }, true, true);
            });
            return Task.CompletedTask;
        }
    }
}
