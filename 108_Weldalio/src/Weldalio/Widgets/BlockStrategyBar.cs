/*
 * Holds a wrapping row of WeldalioTag items on a BrushKeys.F3 background, and AddButtonMapping
 * creates, styles and appends each tag in call order.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    internal class BlockStrategyBar : Border
    {
        private WrapPanel MainContainer { get; } = new();

        public BlockStrategyBar()
        {
            Child = MainContainer;
            this.SetBackgroundKey(BrushKeys.F3);
        }
        internal WeldalioTag AddButtonMapping(String textKey, RoutedEventHandler handleCommand = null, bool isCheck = false)
        {
            var tag = new WeldalioTag()
            {
                ContentKey = textKey,
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 7, 0)
            };
            // The handler is attached before IsChecked is set, so it can react to a Checked raised
            // by the initial state.
            tag.Checked += handleCommand;
            tag.IsChecked = isCheck;

            MainContainer.Children.Add(tag);

            return tag;
        }
    }
}
