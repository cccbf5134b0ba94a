/*
 * Opens the window for adding securities to the block that the table's quote service is showing.
 * It hands that window a TableBlockSetting, which the window calls to add securities, remove them
 * or test membership. TableBlockSetting routes each change by block. The favourites block goes to
 * the self-stock store. Other self blocks go to the self-block manager, followed by a
 * BlockStockManager refresh. Any other block is refused with false.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Table;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    internal class AddStockStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => CommandDefines.AddStock;


        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            FrameworkElement sender = parameters.ViewPanel;
            object itemData = null;
            if (extendParamters.Length>0)
            {
                //Detail窗口是右键传入的是非板块的代码
                itemData = extendParamters[0];
            }

            // The window edits the block the quote service currently shows.
            Block blockid = parameters.MenuFunctionHandler.QuoteService.Block;

            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", Application.Current.MainWindow, new TableBlockSetting(),blockid); 

            return Task.CompletedTask;
        }

    }

    internal class TableBlockSetting : IBlockStockChangeSetable
    {
        public bool AddSecurityToBlock(Block blockid, System.Collections.Generic.List<Core.Security> codes)
        {
            if (blockid.id == Blocks.my_favourite.id)
            {
                // The configured direction becomes a flag that is true when new securities should
                // go to the top.
                var direction = SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Up;
                NewProtocol.SelfStock.AddRange(codes, direction);
                return true;
            }

            if (blockid.IsSelfBlock())
            {
                var block = Sdk.WeldalioContextHelper.WeldalioContext.UserBusiness.SelfBlockManager.GetSelfBlock(blockid);
                block?.AddSecurities(codes);

                // Adding leaves the order to the block. Moving to the top is a separate step,
                // taken only when the setting is Up, and it comes before the single NotifyUpdate
                // refresh.
                if (SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Up)
                {
                    BlockStockManager.current.ChangeSecuritiesToTop(blockid.id, codes);
                }

                BlockStockManager.current.NotifyUpdate();
                return true;
            }
            // false tells the caller the block is neither favourites nor a self block, so nothing
            // changed.
            return false;
        }

        public bool DelBlock(Block blockid, List<Core.Security> codes)
        {
            if (blockid.id == Blocks.my_favourite.id)
            {
                Sdk.WeldalioContextHelper.WeldalioContext.UserBusiness.SelfStockManager.RemoveSecurities(codes);
                return true;
            }

            if (blockid.IsSelfBlock())
            {
                var block = Sdk.WeldalioContextHelper.WeldalioContext.UserBusiness.SelfBlockManager.GetSelfBlock(blockid);
                block?.DeleteSecurities(codes);

                BlockStockManager.current.NotifyUpdate();
                return true;
            }
            return false;
        }
        public bool IsInBlock(Block blockid, Core.Security security)
        {
            // A block with no security group counts as not containing the security.
            return Sdk.WeldalioContextHelper.WeldalioContext.AppBusiness.BlockManager.GetSecurityGroup(blockid)?.Contains(security) ?? false;
        }
    }

}
