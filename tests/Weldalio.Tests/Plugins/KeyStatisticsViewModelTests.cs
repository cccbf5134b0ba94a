using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PrefabComponent.Business;
using PrefabComponent.ViewModel;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The key statistics board (KeyStatisticsMTPlugin's view model): the field editor's choice saved per user and
    /// shown on the board. (The values' colours go through the Sdk's list-setting control, a WPF type that Mono
    /// cannot load, so the values themselves are not tested here.)
    /// </summary>
    [Collection("SignedInUser")]
    public class KeyStatisticsViewModelTests
    {
        [Fact]
        public void EditedFieldsAreSavedForTheUserAndShownOnTheBoard()
        {
            const string key = "AStockIndex";
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            ((HotKeyManagerTests.Signed)(object)token).Account = "keystatistics";
            NewProtocol.CurrentToken = token;
            var userDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "keystatistics");
            Directory.CreateDirectory(userDirectory);
            var manager = KeyStaticsConfigManager.KeyStaticsManagerInstance;
            OptionItemViewModel Option(KeyStaticsItem item) => new OptionItemViewModel { Tag = item, Content = item.Name };
            try
            {
                var vm = new KeyStatisticsViewModel { MarketKey = key };
                vm.OptionChanged = (available, selected) => manager.IndicatorChanged(selected.Cast<KeyStaticsItem>().ToArray(), key);
                vm.SetOptionData(manager.GetUserSelectedConfig(key).Select(Option).ToList(), manager.GetUserAvaibleConfig(key).Select(Option).ToList(),
                    manager.GetSystemSelectedConfig(key).Select(Option).ToList(), manager.GetSystemAvaibleConfig(key).Select(Option).ToList());
                var turnover = vm.AvailableOptions.First(item => item.Content == "换手率");
                vm.SelectOption(turnover);
                vm.MoveOption(turnover, -1);
                vm.MoveOption(turnover, -1);
                vm.UnselectOption(vm.SelectedOptions.First(item => item.Content == "成交额"));
                vm.ConfirmOptions();
                vm.UpdateAcrossItem();

                Assert.Equal(new[] { "今开", "最高", "最低", "昨收", "换手率", "成交量" }, vm.AcrossViewModel.KeyValueItems.Select(item => item.ItemKey));
                Assert.Contains("换手率", File.ReadAllText(Path.Combine(userDirectory, "KeyStaticsConfig.xml")));

                vm.ResetOptions();
                Assert.Equal(manager.GetSystemSelectedConfig(key).Select(item => item.Name), vm.SelectedOptions.Select(item => item.Content));
            }
            finally
            {
                manager.IndicatorChanged(manager.GetSystemSelectedConfig(key).ToArray(), key);
                NewProtocol.CurrentToken = before;
                Directory.Delete(userDirectory, true);
            }
        }
    }
}
