/*
 * Holds the display data for one grid row: text, image key, brush key, margin, time text and a
 * font number.
 */
using System.Windows;

namespace Module.BigTradeHistory {
	public class RowValue {
		public string m_value;
		public string mark_key;
		public string foreground_key;
		public Thickness thickness;
		public string time;
		public double fontkey;
		public RowValue (string  value,string markkey,Thickness ness,string brushkey,string _time,double _fontkey)
		{
			m_value = value;
			mark_key = markkey;
			thickness = ness;
			foreground_key = brushkey;
			time = _time;
			fontkey = _fontkey;
		}
		/// <summary>
		/// Returns the time, so a null time throws a NullReferenceException.
		/// </summary>
		public override string ToString () {
			return time.ToString ();
		}
	}
}
