using Weldalio.DrawLineLib.ConfigModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// AnchorPointValueVM
    /// </summary>
    public class AnchorPointValueVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>AnchorPointValueVM.</returns>
        public static AnchorPointValueVM GetInstance()
        {
            return _anchorPointValueVM;
        }

        /// <summary>
        /// Gets or sets the content collection.
        /// </summary>
        /// <value>The content collection.</value>
        public ObservableCollection<AnchorPointValueModel> ContentCollection { get; set; } = new ObservableCollection<AnchorPointValueModel>();
        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        public Orientation Orientation
        {
            // Orientation raises PropertyChanged on every set, even when the value is unchanged.
            get { return _orientation; }
            set
            {
                _orientation = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Orientation)));
            }
        }
        /// <summary>
        /// Vertical until SetContentStyle changes it.
        /// </summary>
        private Orientation _orientation = Orientation.Vertical;

        /// <summary>
        /// Single shared instance used by AnchorPointValueWindow and its control.
        /// </summary>
        private static AnchorPointValueVM _anchorPointValueVM = new AnchorPointValueVM();
    }
}
