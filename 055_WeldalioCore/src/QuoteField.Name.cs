namespace Weldalio.Core
{
	public partial class QuoteField
	{
		/// <summary>
		/// The field's name as the requests send it and the field lists are keyed by it: its id in
		/// decimal (023's DataCenterExtension.SecurityOrder sent Name where 121's same option request sends
		/// FieldID.ToString(); DataCenter.Availables is keyed by it).
		/// </summary>
		public string Name => FieldID.ToString();
	}
}
