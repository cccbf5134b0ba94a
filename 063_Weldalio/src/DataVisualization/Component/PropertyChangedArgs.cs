/*
 * Immutable record of one change to a left-tree item. It holds the item's view model, the new
 * value as a string, the kind of change, and whether the item was the main one before the change.
 */
namespace Weldalio.DataVisualization.Component
{
    public class PropertyChangedArgs
    {
        public PropertyChangedArgs(LeftTreeViewItemViewModel viewModel, bool originalIsMain, string afterChangedValue, PropertyChangeType propertyChangeType)
        {
            CurrentViewModel = viewModel;
            AfterChangedValue = afterChangedValue;
            PropertyChangeTypes = propertyChangeType;
            OriginalIsMain = originalIsMain;
        }

        public PropertyChangeType PropertyChangeTypes { get; }

        public string AfterChangedValue { get; }

        public bool OriginalIsMain { get; }

        public LeftTreeViewItemViewModel CurrentViewModel { get; }
    }
}
