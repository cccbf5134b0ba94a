using System.ComponentModel;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// One category (claw page) the directory selector offers: its shown name, its unique id, and
    /// whether it is the page's current category.
    /// </summary>
    public class CategoryItem : INotifyPropertyChanged
    {
        private bool _isCurrent;

        public CategoryItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string UniqueId { get; set; }

        public bool IsCurrent
        {
            get => _isCurrent;
            set
            {
                if (_isCurrent == value)
                    return;
                _isCurrent = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCurrent)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
