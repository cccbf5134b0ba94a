/*
 * Holds one field's entry in a futures position settings list, exposing translated label text,
 * visibility and layout widths as properties that notify bindings when set. The constructor picks
 * the label and, for long labels, switches the item to wider two-column sizes.
 */
using Weldalio.Core;
using static Weldalio.UI.Theme;
using System.ComponentModel;
using System.Windows;

namespace Weldalio.Widgets
{
    internal class FuturesPositionSettingItem : INotifyPropertyChanged
    {
        /// <summary>
        /// One-column default widths; the constructor replaces them with 205 and 185 when the label
        /// needs two columns.
        /// </summary>
        double wapPanelWidth = 100;
        double buttonWidth = 90;
        string  text;
        Visibility itemVis;
        public event PropertyChangedEventHandler PropertyChanged;

        public Field Field { get; set; }
        public string Text {
            get { return text; }
            set {
                this.text = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
            }
        }
        public Visibility ItemVis
        {
            get { return itemVis; }
            set
            {
                this.itemVis = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemVis"));
            }
        }
        public double WapPanelWidth
        {
            get { return wapPanelWidth; }
            set
            {
                this.wapPanelWidth = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WapPanelWidth"));
            }
        }
        public double ButtonWidth
        {
            get { return buttonWidth; }
            set
            {
                this.buttonWidth = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonWidth"));
            }
        }

        public FuturesPositionSettingItem(Field field, Visibility visibility = Visibility.Visible)
        {
            this.Field = field;
            // The one-minute rise field gets a fixed label key instead of its own display name;
            // both go through the current-language lookup.
            if(Field.FieldID == QuoteFields.futures_rise_one_minutes.FieldID)
            {
                this.Text = Languages.GetCurrentLanguageText("涨速", false);
            }
            else
            {
                this.Text = Languages.GetCurrentLanguageText(this.Field.GetFieldDisplayName(), false);
            }
            if (IsTwoColumn())
            {
                this.WapPanelWidth = 205;
                // Sets the backing field directly, so no change notification is raised, though no
                // handler can be attached during construction.
                this.buttonWidth = 185;
            }
            this.ItemVis = visibility;
        }
        /// <summary>
        /// Judged on the translated label length: a six-character label returns true, a
        /// five-character one false.
        /// </summary>
        public bool IsTwoColumn()
        {
            return (this.Text.Length > 5);
        }

    }
}
