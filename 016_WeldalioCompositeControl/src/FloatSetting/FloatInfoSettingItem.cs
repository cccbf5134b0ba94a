/*
 * Holds one floating-info entry's text and visibility; each setter stores the value and then
 * raises PropertyChanged with that property's name, so bound views refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace Weldalio.CompositeControl.FloatSetting
{
    public class FloatInfoSettingItem : INotifyPropertyChanged
    {
        private Visibility itemVis;
        private string text;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigning through the properties is harmless here, because no handler can be attached
        /// yet and the ?. check skips the call.
        /// </summary>
        public FloatInfoSettingItem(string text, Visibility visibility = Visibility.Visible)
        {
            this.Text = text;
            this.ItemVis = visibility;
        }

        public Visibility ItemVis
        {
            get { return itemVis; }
            set { itemVis = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemVis")); }
        }
        public string Text
        {
            get { return text; }
            set { text = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text")); }
        }
    }
}
