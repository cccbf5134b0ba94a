/*
 * Three XML data kinds, numbered 0, 1 and 2 in declaration order.
 */
namespace Product.B2B
{
	public enum CPYDATA_HQ_DATA_XML_TYPE
	{
		request_HQ,
		registor_codes,
		unregistor_codes
	}
}
