/*
 * Holds one block row for a selectable list: BlockName, SecuritesCount and IsChecked raise
 * PropertyChanged on every set, even when the value is unchanged, while BlockId is a plain
 * property that notifies nothing.
 */
namespace Weldalio.Widgets
{
    public class SmartStockBlockStockItemModel : BaseNotifyPropertyChanged
    {
        private string _blockName;
        public string BlockName
        {
            get { return _blockName; }
            set
            {
                _blockName = value;
                RaisePropertyChanged(nameof(BlockName));
            }
        }
        /// <summary>
        /// No change notification, so listeners are not told when BlockId changes.
        /// </summary>
        public int BlockId { get; set; }

        private int _securitesCount;
        public int SecuritesCount
        {
            get { return _securitesCount; }
            set
            {
                _securitesCount= value;
                RaisePropertyChanged(nameof(SecuritesCount));
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }
    }
}
