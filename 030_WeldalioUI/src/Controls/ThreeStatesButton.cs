/*
 * A Label that shows a 24x24 icon and colors it from one of three brush resource keys, chosen by
 * CurrentState. Releasing the left mouse button switches between Selected and Unselected;
 * PartiallySelected is reached only by setting CurrentState in code. Every state change goes
 * through UpdateButtonAppearance, which rebinds the icon's fill to the key of the new state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class ThreeStatesButton : Label
    {
        /// <summary>
        /// The three key properties have no change callback, so a new key takes effect the next
        /// time UpdateButtonAppearance runs, on a state set or a click.
        /// </summary>
        public static readonly DependencyProperty UnselectedBrushKeyProperty =
            DependencyProperty.Register(nameof(UnselectedBrushKey),
                typeof(string),
                typeof(ThreeStatesButton));

        public static readonly DependencyProperty PartiallySelectedBrushKeyProperty =
            DependencyProperty.Register(nameof(PartiallySelectedBrushKey),
                typeof(string),
                typeof(ThreeStatesButton));

        public static readonly DependencyProperty SelectedBrushKeyProperty =
            DependencyProperty.Register(nameof(SelectedBrushKey),
                typeof(string),
                typeof(ThreeStatesButton));

        public enum ButtonState
        {
            Unselected,
            PartiallySelected,
            Selected
        }

        /// <summary>
        /// Starts as Unselected, the enum's zero value.
        /// </summary>
        private ButtonState _currentState;

        public ThreeStatesButton(string geometryKey,
            string selectedBrushKey,
            string unselectedBrushKey,
            string partiallySelectedBrushKey)
        {
            MouseLeftButtonUp += TriStateButton_Click;
            Icon = new WeldalioIcon(geometryKey)
            {
                Width = 24,
                Height = 24,
                IconStretch = Stretch.None
            };
            Margin = new Thickness(0);
            Padding = new Thickness(0);
            Content = Icon;
            // The keys are assigned before UpdateButtonAppearance runs, so the starting Unselected
            // state binds to unselectedBrushKey.
            SelectedBrushKey = selectedBrushKey;
            UnselectedBrushKey = unselectedBrushKey;
            PartiallySelectedBrushKey = partiallySelectedBrushKey;
            UpdateButtonAppearance();
        }

        /// <summary>
        /// UpdateButtonAppearance recolors whatever object this property holds, while Content keeps
        /// the icon created in the constructor.
        /// </summary>
        public WeldalioIcon Icon { get; set; }

        public ButtonState CurrentState
        {
            get => _currentState;
            // Each set rebinds the fill, even when the state does not change.
            set
            {
                _currentState = value;
                UpdateButtonAppearance();
            }
        }

        public string UnselectedBrushKey
        {
            get => (string)GetValue(UnselectedBrushKeyProperty);
            set => SetValue(UnselectedBrushKeyProperty, value);
        }

        public string PartiallySelectedBrushKey
        {
            get => (string)GetValue(PartiallySelectedBrushKeyProperty);
            set => SetValue(PartiallySelectedBrushKeyProperty, value);
        }

        public string SelectedBrushKey
        {
            get => (string)GetValue(SelectedBrushKeyProperty);
            set => SetValue(SelectedBrushKeyProperty, value);
        }

        private void TriStateButton_Click(object sender, RoutedEventArgs e)
        {
            // Selected goes to Unselected; Unselected and PartiallySelected both go to Selected.
            CurrentState = CurrentState == ButtonState.Selected ? ButtonState.Unselected : ButtonState.Selected;
            UpdateButtonAppearance();
        }

        private void UpdateButtonAppearance()
        {
            if (Icon == null)
            {
                return;
            }
            switch (CurrentState)
            {
                case ButtonState.Unselected:
                    Icon.SetResourceReference(WeldalioIcon.IconFillProperty, UnselectedBrushKey);
                    break;
                case ButtonState.PartiallySelected:
                    Icon.SetResourceReference(WeldalioIcon.IconFillProperty, PartiallySelectedBrushKey);
                    break;
                case ButtonState.Selected:
                    Icon.SetResourceReference(WeldalioIcon.IconFillProperty, SelectedBrushKey);
                    break;
            }
        }
    }
}
