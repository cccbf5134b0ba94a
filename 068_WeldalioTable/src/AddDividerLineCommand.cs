/*
 * Adds or replaces the divider line of the first selected security in a table block. It asks for
 * style settings in a modal dialog, then writes one entry per security code and market into the
 * block's stored list. Finally it asks the table control to redraw its divider lines. Nothing
 * happens when no security is selected or the dialog is not confirmed.
 */
using System.Linq;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;
using System.Windows;
using System.Threading.Tasks;

namespace Weldalio.Table;

/// <summary>
/// 添加分割线
/// </summary>
internal class AddDividerLineCommand : ICommandFunctionStrategy
{
    public string FunctionName => "AddDividerLine";

    public async Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
    {
        Security security = parameters.SelectedSecurities?.FirstOrDefault();
        if (security == null)
            return;

        Window owner = parameters.ViewPanel == null ? null : Window.GetWindow(parameters.ViewPanel);
        var window = new DividerLineSettingWindow();
        if (window.ShowDialog(owner, parameters.ViewPanel) != true)
            return;

        var data = new DividerLineData
        {
            SecurityCode = security.Code.ToString(),
            Market = security.Market.ToString(),
            BrushKey = window.BrushKey,
            Opacity = window.Opacity,
            DashLineType = window.DashLineType,
            LineWidth = window.LineWidth,
            Label = window.Label
        };

        string blockId = parameters.Block.id.ToString();
        var list = DividerLineRepository.Load(blockId);
        // Drops any earlier line with the same code and market, so this save leaves one divider
        // for the security in the block.
        list.RemoveAll(d => d.SecurityCode == data.SecurityCode && d.Market == data.Market);
        list.Add(data);
        DividerLineRepository.Save(blockId, list);

        await RefreshDividerLines(parameters);
    }

    internal static Task RefreshDividerLines(TableFunctionParameter parameters)
    {
        (parameters.MenuFunctionHandler as QuotationTableControl)?.RefreshDividerLines();
        return Task.CompletedTask;
    }
}
