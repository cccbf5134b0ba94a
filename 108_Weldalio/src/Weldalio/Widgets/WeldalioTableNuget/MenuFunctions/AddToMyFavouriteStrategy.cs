using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Table;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.MenuFunctions
{
    /// <summary>
    /// Adds the selected securities to the favourites list (at the top or the bottom, as the base
    /// setting says) and then reloads the table; a full list only shows its tip.
    /// </summary>
    internal class AddToMyFavouriteStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "AddToMyFavourite";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (TableServiceProvider.Instance.SelfStockService.IsSelfStockOverMax())
            {
                parameters.ViewPanel?.ShowDefaultTip(DirectionType.TopRight, TipIconType.Warn, "Common.TipBox.NoMoreSelfStock");
                return Task.CompletedTask;
            }
            if (parameters.SelectedSecurities.Count > 0)
            {
                bool addToBegin = SystemConfig.Instance.BaseSet.AddStockDirectionType != AddStockDirectionType.Oldest;
                TableServiceProvider.Instance.SelfStockService.AddRange(parameters.SelectedSecurities, addToBegin);
                Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()
                    .OnUserActionPush("加入自选股[" + string.Join("、", parameters.SelectedSecurities) + "]", parameters.ViewPanel);
            }
            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            TableRequestInfos tableRequestInfos = new TableRequestInfos() { RequestSecurities = true, RequestData = true, };
            parameters.MenuFunctionHandler?.StartRequestAsync(tableRequestInfos);
            return Task.CompletedTask;
        }
    }
}
