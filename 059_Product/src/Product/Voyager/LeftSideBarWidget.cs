using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    /// <summary>
    /// The main widget's left side bar: the column of feature buttons (<see cref="LegacySideBarButtonPanel"/>)
    /// in the cell left of the pages, and the panel of the feature that is open (<see cref="LegacySideBarFeatureHost"/>),
    /// which this widget shows at the left of the window. Features open and close through
    /// <see cref="ConsoleCommands.LeftSideBarChangeCommand"/>; each change is published as a
    /// <see cref="LegacySideBarSelectionChangedEvent"/>.
    /// </summary>
    public class LeftSideBarWidget : Widget
    {
        /// <summary>
        /// The panel's width when a feature opens or the side bar is restored (the main widget's own restore width).
        /// </summary>
        public const double DefaultWidth = 462;

        private readonly UniformGridTabControl _container = new UniformGridTabControl();
        private readonly DockPanel _buttons = new DockPanel { LastChildFill = false };
        private readonly LegacySideBarFeatureHost _features;
        private readonly Action<bool> _updateClawSplitter;

        /// <param name="clawGrid">the grid of the window's outer layout, whose first column holds this panel</param>
        /// <param name="layoutGrid">the grid of the page layout, whose first column holds the buttons</param>
        /// <param name="buttonCell">the cell left of the pages that gets the feature buttons</param>
        /// <param name="updateClawSplitter">enables the splitter beside this panel (a feature is open)</param>
        /// <param name="updateLayoutSplitter">enables the splitter beside the buttons</param>
        public LeftSideBarWidget(ViewableModule parent, Grid clawGrid, Grid layoutGrid, RecursiveLayouter buttonCell,
            Action<bool> updateClawSplitter, Action<bool> updateLayoutSplitter) : base(parent)
        {
            _updateClawSplitter = updateClawSplitter;
            _features = new LegacySideBarFeatureHost(_container, ShowPanel, HidePanel);
            new LegacySideBarButtonPanel(_buttons);
            buttonCell.SetContent(_buttons);
            Child = _container;
            Visibility = Visibility.Collapsed;
            updateLayoutSplitter?.Invoke(false);
            updateClawSplitter?.Invoke(false);

            ConsoleCommands.LeftSideBarChangeCommand.command_binding.Executed += (sender, e) => OnLeftSideBarChange(e.Parameter as LeftSideBarChangeEventArgs);
            AggregatorInstance.EventAggregator?.Subscribe<LeftSideRestore>(LeftSideRestoreChanged);
        }

        public bool IsFullScreen { get; set; }

        /// <summary>
        /// The key of the feature shown, or null.
        /// </summary>
        public string CurrentFeatureKey => _features.CurrentFeatureKey;

        private void OnLeftSideBarChange(LeftSideBarChangeEventArgs args)
        {
            if (args == null)
            {
                return;
            }
            if (args.PreArgs?.new_security != null)
            {
                _features.UpdateSecurity(args.PreArgs.new_security);
            }
            string key = args.OpenAime ? "LeftSideBar.AIME" : args.BtnName;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            if (args.OpenAime || args.IsOpen)
            {
                string previous = _features.CurrentFeatureKey;
                _features.Open(key, args.GoToPageName ?? ModuleHost.CurrentPageName, args.IsBottomMenu);
                if (previous != null && previous != _features.CurrentFeatureKey)
                {
                    Publish(previous, false);
                }
                if (_features.CurrentFeatureKey == key)
                {
                    Publish(key, true);
                }
            }
            else
            {
                _features.Close(key);
                Publish(key, false);
            }
        }

        private static void Publish(string key, bool selected)
        {
            AggregatorInstance.EventAggregator?.Publisher(new LegacySideBarSelectionChangedEvent { FeatureKey = key, IsSelected = selected });
        }

        private void ShowPanel()
        {
            if (Visibility != Visibility.Visible)
            {
                Width = DefaultWidth;
                Visibility = Visibility.Visible;
            }
            _updateClawSplitter?.Invoke(true);
        }

        private void HidePanel()
        {
            Visibility = Visibility.Collapsed;
            _updateClawSplitter?.Invoke(false);
        }

        /// <summary>
        /// Shows no button as selected (the panel fills the window).
        /// </summary>
        public void HideSelectState()
        {
            if (_features.CurrentFeatureKey != null)
            {
                Publish(_features.CurrentFeatureKey, false);
            }
        }

        /// <summary>
        /// Shows the open feature's button as selected again.
        /// </summary>
        public void RestoreSelectState()
        {
            if (_features.CurrentFeatureKey != null)
            {
                Publish(_features.CurrentFeatureKey, true);
            }
        }

        /// <summary>
        /// The side bar goes back to its default width (a double click on its splitter, or the end of full screen).
        /// </summary>
        public void LeftSideRestoreChanged(LeftSideRestore restore)
        {
            if (_features.CurrentFeatureKey != null && !IsFullScreen)
            {
                Width = DefaultWidth;
            }
        }

        /// <summary>
        /// Shows or hides the column of feature buttons.
        /// </summary>
        public void ShowOldTab(bool visible)
        {
            _buttons.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
