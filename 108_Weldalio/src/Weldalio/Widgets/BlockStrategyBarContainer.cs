/*
 * Hosts a strategy bar above a swappable bottom area that shows either a stock-pick element or a
 * lazily created local strategy widget. Two buttons mapped on the bar drive the swap. Each click
 * replaces the bottom child, raises StrategyTypeChanged with the matching strategy type, and sends
 * a numbered action through the optional IWeldalioBratenor interface.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Functions = Weldalio.Context.Misc.Functions;
using BratenorKeyInput = Weldalio.Context.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Context.BratenorMouseInput;
using BratenorUserInput = Weldalio.Context.BratenorUserInput;

namespace Weldalio.Widgets
{
    class BlockStrategyBarContainer : Border, IStratrgyTypeChanged
    {
        public IWeldalioContext context => WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// Resolved on every access through the null-conditional chain, so it is null when there is
        /// no context or the interface is missing, and the action calls that use it are then
        /// skipped.
        /// </summary>
        private IWeldalioBratenor? weldalioBratenor => context?.GetInterface<IWeldalioBratenor>();

        /// <summary>
        /// With LastChildFill on, BottomContainer (added last) fills whatever space the optional
        /// top bar leaves.
        /// </summary>
        DockPanel MainContainer { get; } = new DockPanel() { LastChildFill = true };

        BlockStrategyBar Bar { get; } = new BlockStrategyBar() { MinHeight = 22 };

        Border BottomContainer { get; } = new Border();

        public StrategyTypeChangedDelegate? StrategyTypeChanged { get; set; }

        WeldalioTag HelperBarBtn { get; }

        WeldalioTag LocalHelperBarBtn { get; }

        UIElement SmartStockPick { get; set; }

        Border? LocalHelperBarWidget { get; set; }

        public BlockStrategyBarContainer(UIElement stockPick)
        {
            // The bar is docked on top only when the special-config flag is set, and the flag
            // defaults to false. The buttons below are mapped on the bar either way.
            if (context.GetInterface<ISpecialConfig>().GetSpecialConfig(Functions.EASTMONEYHELPERBAR, false))
                MainContainer.AddChild(Bar, Dock.Top);

            MainContainer.AddChild(BottomContainer, Dock.Bottom);

            SmartStockPick = stockPick;

            HelperBarBtn = (WeldalioTag)Bar.AddButtonMapping("Product.StrageItem", ShowSmartStockPick, true);
            LocalHelperBarBtn = (WeldalioTag)Bar.AddButtonMapping("Product.LocalStrageItem", ShowLocalHelperBarWidget, false);

            Child = MainContainer;
        }

        /// <summary>
        /// Click handler of the first bar button: swaps in the stock-pick element supplied to the
        /// constructor, then notifies listeners with the Block type.
        /// </summary>
        private void ShowSmartStockPick(object sender, RoutedEventArgs e)
        {
            BottomContainer.Child = SmartStockPick;
            StrategyTypeChanged?.Invoke(this, StratrgyType.Block);
            // The bratenor call is skipped when the interface is absent. The numeric id and the
            // text labels are passed through unchanged.
            weldalioBratenor?.SendActionNew(28928, new BratenorKeyInput { Ctrl_press = true }, new BratenorMouseInput { Left_value = BratenorUserInput.Click, Right_value = BratenorUserInput.Click, Roll_value = BratenorUserInput.Click }, "自选", "策略板块", "策略板块");
        }

        private void ShowLocalHelperBarWidget(object sender, RoutedEventArgs e)
        {
            // The widget is created on the first click only and then reused, so later clicks keep
            // its state and styling.
            if (LocalHelperBarWidget == null)
            {
                LocalHelperBarWidget = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.LocalStrategyHelperBar);
                // Only the right and bottom edges get a 1-unit border.
                LocalHelperBarWidget.BorderThickness = new Thickness(0, 0, 1, 1);
                LocalHelperBarWidget.SetBorderBrushKey(BrushKeys.L2);
            }
            BottomContainer.Child = LocalHelperBarWidget;
            StrategyTypeChanged?.Invoke(this, StratrgyType.Local);
            weldalioBratenor?.SendActionNew(28929, new BratenorKeyInput { Ctrl_press = true, Key_value = System.Windows.Input.Key.X }, new BratenorMouseInput { Left_value = BratenorUserInput.Click, Right_value = BratenorUserInput.Click, Roll_value = BratenorUserInput.Click }, "自选", "策略板块.本地策略");
        }
    }

}
