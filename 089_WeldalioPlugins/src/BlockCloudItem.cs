/*
 * Holds one block cloud entry, made of an id, a name and a limit-up count, as a bindable object.
 * Each property setter stores the new value and then calls OnPropertyChanged with that property's
 * name.
 */
namespace Weldalio.Plugins
{
    public class BlockCloudItem : ViewModeBase
    {
        private string _id = string.Empty;
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                // The setter has no equality check, so assigning the current value again still
                // raises the notification.
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private string _name = string.Empty;
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private int _limitUpCount = 0;

        public int LimitUpCount
        {
            get
            {
                return _limitUpCount;
            }

            set
            {
                _limitUpCount = value;
                OnPropertyChanged("LimitUpCount");
            }
        }

        public BlockCloudItem()
        {
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each of the three values
        /// raises its own notification.
        /// </summary>
        public BlockCloudItem(string id, string name, int limitUpCount)
        {
            Id = id;
            Name = name;
            LimitUpCount = limitUpCount;
        }

        public override string ToString()
        {
            // Formats as the name followed by the count in parentheses. For example, Name "Steel"
            // with LimitUpCount 3 gives "Steel(3)".
            return $"{Name}({LimitUpCount})";
        }
    }
}
