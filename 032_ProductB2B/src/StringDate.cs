/*
 * Holds one string and raises PropertyChanged named "Tipname" on every assignment, even when the
 * value is unchanged.
 */
using System.ComponentModel;

namespace Product.B2B
{
    internal class StringDate:INotifyPropertyChanged
    {

        private string tipName;

        public string Tipname
        {
            get
            {
                return tipName;
            }
            set
            {
                tipName = value;
                NotifyPropertyChanged("Tipname");
            }
        }
        private void NotifyPropertyChanged(string proname)
        {
            // With no subscribers the event field is null, so invoking it unchecked would throw
            // NullReferenceException.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(proname));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
