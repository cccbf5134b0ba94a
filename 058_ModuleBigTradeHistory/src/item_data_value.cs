/*
 * Pairs display text with the brush key that color_convert resolves. ToString returns the text.
 */
namespace Module.BigTradeHistory {
	public class item_data_value {
		public string  m_value;
		public string foreground_key;

		public item_data_value (string	value,string brushkey) {
			m_value = value;
			foreground_key = brushkey;
		}
		public override string ToString () {
			return m_value.ToString ();
		}
	}
}
