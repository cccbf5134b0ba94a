using Weldalio.Sdk;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// One column of the header drag list (CustomHeaderDragCtl): the field ID as text, the name and
    /// tag it shows, and the two flags its item style follows (faded while dragged, gap under the
    /// last pinned column).
    /// </summary>
    public class DragItemModel : NotifyPropertyChanged
    {
        private string _displayName;
        private string _extraText;
        private bool _isSelected;
        private bool _isLastPinnedItem;

        /// <summary>
        /// The field ID as text; GetSelectedFields turns it back into a number.
        /// </summary>
        public string ID { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set => OnPropertyChanged(value, ref _displayName);
        }

        /// <summary>
        /// A short tag shown beside the name (for example the option fields'); null shows none.
        /// </summary>
        public string ExtraText
        {
            get => _extraText;
            set => OnPropertyChanged(value, ref _extraText);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => OnPropertyChanged(value, ref _isSelected);
        }

        public bool IsLastPinnedItem
        {
            get => _isLastPinnedItem;
            set => OnPropertyChanged(value, ref _isLastPinnedItem);
        }
    }
}
