using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.AutoImportWatchList;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.B2B
{
    /// <summary>
    /// The B2B watch-list import that the favourites grid opens by WidgetKeys.AutoImportWatchList: the watch
    /// lists found by themselves in the other programs on this computer (AutoDataSource, read through the
    /// product's ProgramsUsersSecuritiesDataSource), of which the user picks by hand those whose securities
    /// go into the favourites.
    /// </summary>
    public class AutoAndManualImportSecurityWidget : Widget, IBlockStockSetable
    {
        readonly AutoDataSource _source = new AutoDataSource();
        readonly DataGrid _lists;

        public IBlockStockChangeSetable BlockManager { get; set; }

        public AutoAndManualImportSecurityWidget()
        {
            WidgetKey = WidgetKeys.AutoImportWatchList;
            _lists = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, MinHeight = 200, SelectionMode = DataGridSelectionMode.Extended };
            _lists.Columns.Add(MakeColumn("ShowImportWindows.productName", nameof(AutoImportSecurityData.ProgramName)));
            _lists.Columns.Add(MakeColumn("ShowImportWindows.userName", nameof(AutoImportSecurityData.UserName)));
            _lists.Columns.Add(MakeColumn("ShowImportWindows.securitiesCount", "Securities.Count"));
            _lists.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(AutoDataSource.AutoImportDatas)) { Source = _source });

            var confirm = new WeldalioPrimaryButton { ContentKey = "Common.DialogOK", Margin = new Thickness(0, 0, 8, 0) };
            confirm.Click += (sender, e) =>
            {
                var securities = _lists.SelectedItems.Cast<AutoImportSecurityData>().SelectMany(data => data.Securities).Distinct().ToList();
                if (securities.Count != 0)
                {
                    BlockManager.AddSecurityToBlock(Blocks.my_favourite, securities);
                }
                ParentWindow?.Close();
            };
            var cancel = new WeldalioSecondaryButton { ContentKey = "Common.DialogCancel" };
            cancel.Click += (sender, e) => ParentWindow?.Close();

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) };
            buttons.Children.Add(confirm);
            buttons.Children.Add(cancel);
            var panel = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_lists);
            Child = panel;
        }

        static DataGridTextColumn MakeColumn(string headerKey, string path)
        {
            var header = new TextBlock();
            header.SetResourceReference(TextBlock.TextProperty, headerKey);
            return new DataGridTextColumn { Header = header, Binding = new Binding(path) };
        }

        /// <summary>
        /// Each showing reads the other programs' watch lists again.
        /// </summary>
        public override void StartDataFeed()
        {
            _ = _source.RequestData();
        }
    }
}
