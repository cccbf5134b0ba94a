/*
 * Holds the state of a header check box for a checkable list: full selection, enabled state and
 * partial selection. Each setter raises PropertyChanged with its property name on every
 * assignment, even when the value is unchanged. When Owner is set, PartialSelect also writes its
 * value onto that check box as the HalfSelectedMark attached value.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Weldalio.UI.Attach;

namespace Weldalio.Sdk
{
    public class CheckGlobalModel : INotifyPropertyChanged
    {
        public CheckBox Owner { get; set; }

        private bool _headerIsCheckd;
        /// <summary>
        /// 全选状态
        /// </summary>
        public bool HeaderIsCheckd
        {
            get { return _headerIsCheckd; }
            set { _headerIsCheckd = value; OnPropertyChanged("HeaderIsCheckd"); }
        }

        private bool _enabled = true;
        /// <summary>
        /// 啟用狀態
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnPropertyChanged("Enabled"); }
        }

        private bool _partialSelect = false;
        /// <summary>
        /// 部分选中
        /// </summary>
        public bool PartialSelect
        {
            get { return _partialSelect; }
            set
            {
                _partialSelect = value;
                // Owner may be assigned later. A partial state set before then is stored and
                // raised, but it reaches the check box only on the next set.
                if (Owner != null)
                {
                    Owner.SetValue(WeldalioInfoElement.HalfSelectedMarkProperty, value);
                }
                OnPropertyChanged("PartialSelect");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
