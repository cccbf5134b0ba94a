/*
 * Navigates from a table row to the quotation page. It hands the page the table's security list,
 * the block, the first selected security and the sort settings, so the page can step through the
 * same ordering. The F10 variant runs that same navigation and then fires the keyboard-elf result
 * command on the main window, marked as coming from the quick index.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    /// <summary>
    /// 表头修改成用户个性化配置的，因没有行情定义此字段的意义
    /// 表头为以下项时：点击就跳转到行情，如武钢，点击编辑表头-自定义 中把这些字段的勾去掉，然后点击俩武钢的点击触发跳转的命令
    /// 都没有触发时，就会跳转到选中为武钢跳到行情页
    /// </summary>
    internal class GoToQuotationPageStrategy : ICommandFunctionStrategy
    {
        /// <summary>
        /// Sort fields that, together with any DataApiField and close, are replaced by
        /// QuoteFields.zero before navigating.
        /// </summary>
        private readonly List<Field> _fields = new List<Field>{
            QuoteFields.REASON,
            QuoteFields.OPENBOARDNUM,
            QuoteFields.LOCKEDVALUE,
            QuoteFields.LOCKEDVOLUME,
            QuoteFields.LOCKLIMITBOARDRADIOLASTYEAR,
            QuoteFields.FIRSTLIMITDOWN,
            QuoteFields.LASTLIMITDOWN
        };
        public string FunctionName => CommandDefines.GotoQuotationPage;

        public async Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            // A bad block or a bad first selection ends the command. At least one selected
            // security is expected here.
            if (parameters.Block.IsBad || Core.Security.IsNullOrBad(parameters.SelectedSecurities.First()))
            {
                return;
            }

            int rowindex = 0;
            // The list is fetched before the sort field is reset, so the fetch still uses the
            // table's own ordering. Only the field handed to the quotation page is changed.
            var list = await parameters.GetSecuritiesHandler?.Invoke(0, rowindex, parameters.SortOrder, parameters.SortField, null, parameters.RequestService);
            if (parameters.SortField is DataApiField || parameters.SortField.Equals(QuoteFields.close) || _fields.Contains(parameters.SortField))
            {
                parameters.SortField = QuoteFields.zero;
            }


            // For the generic industry block, a new block with the same id is named after the
            // linked security. If the data pool has no name for it, the generic block name is
            // used.
            if (Equals(parameters.Block, DataModel.Business.Blocks.industry_type))
            {
                parameters.Block = new Core.Block(DataModel.Business.Blocks.industry_type.id,
                    Core.Protocols.DataPool.GetValue(parameters.LinkSecurity, QuoteFields.security_name)
                    ?.ToString() ?? DataModel.Business.Blocks.industry_type.name);
            }

            HandleGotoSecurityList(parameters, list.ListSecurities);
        }

        private void HandleGotoSecurityList(TableFunctionParameter parameters, List<Core.Security> data, bool is_reply_sorted_collection = true)
        {
            TableStaticFunction.HandleGotoSecurityList(data, parameters.Block, parameters.SelectedSecurities.First(), parameters.SortOrder, parameters.SortField, parameters.LinkSecurity, is_reply_sorted_collection);
        }

    }

    /// <summary>
    /// 进入行情直接跳到个股资料页
    /// </summary>
    internal class GoToQuotationF10PageStrategy : ICommandFunctionStrategy
    {
        /// <summary>
        /// One quotation strategy instance is reused, and it is called with no extra parameters.
        /// </summary>
        private ICommandFunctionStrategy _gotoQuotationPageStrategy = new GoToQuotationPageStrategy();
        public string FunctionName => "GoToQuotationPageF10";
        public async Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            await _gotoQuotationPageStrategy.Execute(parameters);
            Sdk.ConsoleCommands.keyboard_elf_result_cast.command.Execute(new Sdk.KeyboardElfResultCastArgs() { from_type = Sdk.where_from_type.quotation_from_quick_index }, System.Windows.Application.Current.MainWindow);
        }
    }
}
