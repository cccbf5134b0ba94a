using System;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Blocks = Weldalio.DataModel.Business.Blocks;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// The custom arbitrage list (used by 108's DiyWatchListSecurityGridListWidget):
    /// the user's combinations as the local securities of a paint grid on the custom arbitrage
    /// board (its add-combination menu on), listed again whenever a combination is saved; the row the user
    /// picks is raised as <see cref="SelectionChanged"/>.
    /// </summary>
    public class DiyArbitrageGridControl : ContentControl, IDisposable
    {
        private readonly Widget _grid;

        /// <summary>The security of the row the user picks, with this list as the sender.</summary>
        public event Action<object, Security> SelectionChanged;

        /// <param name="isFromSmallWindow">Whether the list stands in a futures small window (the grid's setting of that name).</param>
        public DiyArbitrageGridControl(bool isFromSmallWindow)
        {
            _grid = SecurityGridHelper.CreateSecurityGridByType(new SecurityGridModel
            {
                ReqBlock = Blocks.local_securities,
                BoardType = board_type.board_type_diy_arbitrage,
                SortField = QuoteFields.zero,
                SortOrder = SortOrder.None,
                DefaultFrozenColumnCount = 3,
                IsSupportGoToQuotationPage = false,
                IsSupportAddArbitrageMenuItem = true,
                IsSupportColumnSet = true,
                IsFromDiyPageWidget = true,
                IsFromSmallWindow = isFromSmallWindow,
            });
            Content = _grid;
            if (_grid == null)
            {
                return;
            }
            ((ISecurityGridSelectionInterface)_grid).SecuritySelectionChanged += OnGridSelectionChanged;
            DiyArbitrageContractManager.DiyArbitrageDataReady += OnCombinationSaved;
            LoadCombinations();
        }

        private async void LoadCombinations()
        {
            var list = await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
            var grid = (ISecurityGrid)_grid;
            grid.OutSetLocalSecurities(list);
            grid.RequestBlockSecurities(Blocks.local_securities);
        }

        private void OnCombinationSaved(Security security)
        {
            Dispatcher.InvokeAsync(LoadCombinations);
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            var selected = ((ISecurityGridSelectionInterface)_grid).SelectedSecurities;
            if (selected != null && selected.Count > 0)
            {
                SelectionChanged?.Invoke(this, selected[0]);
            }
        }

        public void Dispose()
        {
            DiyArbitrageContractManager.DiyArbitrageDataReady -= OnCombinationSaved;
            (_grid as IDisposable)?.Dispose();
        }
    }
}
