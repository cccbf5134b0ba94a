/*
 * Code-behind for a block column header with a block selection button and its context menu, a
 * colour palette popup, an auto refresh check box and a manual refresh button. The menu, check box
 * and refresh handlers look up SingleBlockColViewModel in DataContext and invoke one of its
 * delegate fields. They do nothing when DataContext is another type or the field is unassigned.
 * The title background is bound through TitleBackgroundKey into the title panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Weldalio.Sdk;
using PrefabComponent.Base;
using PrefabComponent.Business;
using PrefabComponent.Model;

namespace PrefabComponent.UI
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 同板块 数据列
    /// </summary>
    public partial class SingleBlockCol : BasePrefab
    {
        #region public


        public static readonly DependencyProperty TitleBackgroundKeyProperty
            = DependencyProperty.Register(nameof(TitleBackgroundKey), typeof(string), typeof(SingleBlockCol)
                , new PropertyMetadata(Weldalio.UI.BrushKeys.Transparent, OnTitleBackgroundKeyChanged));

        /// <summary>
        /// WPF does not run this callback for the metadata default, so the title panel keeps its
        /// own background until a different key arrives. Null values are ignored.
        /// </summary>
        static void OnTitleBackgroundKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue is string background)
            {
                DockPanelExtension.SetBackgroundKey((d as SingleBlockCol).TitlePanel, background);
            }
        }


        public string TitleBackgroundKey
        {
            get => (string)GetValue(TitleBackgroundKeyProperty);
            set => SetValue(TitleBackgroundKeyProperty, value);
        }




        #endregion


        public SingleBlockCol()
        {
            this.InitializeComponent();
            // Anchors the menu below the selection button, so it opens there when OnClickBtn sets
            // IsOpen.
            this.BtnContextMenu.PlacementTarget = this.BlockSelectBtn;
            this.BtnContextMenu.Placement = PlacementMode.Bottom;
        }


        #region BtnContextMenu
        private void OnMenuItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Items with sub-items only open their submenu; only leaf items choose a block.
            if (!(sender is MenuItem menu) || menu.Items.Count > 0)
            {
                return;
            }

            if (menu.DataContext is MenuItemData menuModel)
            {
                if (DataContext is SingleBlockColViewModel viewModel)
                {
                    // Reports the click with a fixed action id before notifying the view model.
                    WeldalioBratenor.Current.SendActionInPage(25158, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.InPage, "板块同列", "请选择");
                    // The clicked MenuItem is the sender, and the item's Tag travels as the event
                    // data.
                    viewModel.OnBlockChangedEvent?.Invoke(sender, new BussinessEventArgs(menuModel.Tag));
                }
            }
        }
        #endregion



        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetupBindings(e.NewValue);
        }

        private void SetupBindings(object newDataContext)
        {
            // Rebinds on every DataContext change, so the title background follows the new view
            // model's SingleBlockColModel.TitleBackgroundKey.
            SetBinding(TitleBackgroundKeyProperty, nameof(SingleBlockColViewModel.SingleBlockColModel) + "." + nameof(SingleBlockColModel.TitleBackgroundKey), newDataContext, BindingMode.Default);
        }

        private void OnClickColorPaletteBtn(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionInPage(25158, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.InPage, "板块同列", "调色板");

            // Toggles, so a second click on the palette button closes the popup.
            this.PalettePopup.IsOpen = !this.PalettePopup.IsOpen;
        }

        private void OnCheckedAutoRefreshCheckBox(object sender, RoutedEventArgs e)
        {
            if (DataContext is SingleBlockColViewModel viewModel)
            {
                // The check state travels boxed in Data: true here, false from the unchecked
                // handler.
                viewModel.AutoRefreshCheckedChangedEvent?.Invoke(this, new BussinessEventArgs(true));
            }
        }



        private void OnClickManualRefreshBtn(object sender, RoutedEventArgs e)
        {
            if (DataContext is SingleBlockColViewModel viewModel)
            {
                viewModel.ManualRefreshClickedEvent?.Invoke(this, EventArgs.Empty);
            }
        }


        private void OnUncheckedAutoRefreshCheckBox(object sender, RoutedEventArgs e)
        {
            if (DataContext is SingleBlockColViewModel viewModel)
            {
                viewModel.AutoRefreshCheckedChangedEvent?.Invoke(this, new BussinessEventArgs(false));
            }
        }
        private void OnClickBtn(object sender, RoutedEventArgs e)
        {
            // The new state is computed first, so the view model hears about an opening before the
            // menu is shown and can still fill MenuList. Closing raises nothing.
            var isOpen = !this.BtnContextMenu.IsOpen;
            if (isOpen)
            {
                if (DataContext is SingleBlockColViewModel viewModel)
                {
                    viewModel.BeforeMenuOpenedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
            this.BtnContextMenu.IsOpen = isOpen;
        }


    }
}
