/*
 * Holds one string and raises PropertyChanged named "Tipname" each time it is set, even to an
 * unchanged value.
 */
using System.ComponentModel;

namespace Weldalio.NanoApps.LegacyPages
{
	public class StringDate : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		string tipName;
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
			// With no subscribers the event is null, so this check skips raising it.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(proname));
			}
		}

	}
}
