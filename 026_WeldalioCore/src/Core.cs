/*
 * Declares shared callback delegate shapes and small data types for data packs and network
 * monitoring; each delegate fixes the argument a handler receives, and the two monitor response
 * classes differ only in carrying a text string or a raw byte array.
 */
using System.Collections.Generic;
using Native = Weldalio.Native;

namespace Weldalio.Core
{
/// <summary>
/// Good is 0, so a default-initialized code reads as Good.
/// </summary>
public enum DataPackErrorCode
{
	Good,
	Empty,
	EncodingError,
	TypeError,
}

public delegate void on_securities_data_handler(SecuritiesDataPack data_pack);

public delegate void on_keyboard_elf_data_handler(KeyboardElfDataPack data_pack);

public delegate void on_iwencai_quotation_table_data_handler(IwencaiQuotationTableData data);

public delegate void on_iwencai_selected_securities_handler(IwencaiSecuritiesData data);

public delegate void on_cloud_file_data_handler(List<CoundFile>  files,bool isConflict,bool isUpload,int version);

public delegate void on_info_data_handler(InfoDataPack data_pack);

public delegate void SelfstockChangedEventHandler(SelfStockSecuritiesDataPack args);

	public class monitor_network_text_response_package: monitor_network_response_package
	{
		public string text;
	}
	
	public class monitor_network_binary_response_package: monitor_network_response_package
	{
		public byte[] data;
	}
	
	public enum monitor_network_package_type
	{
		reply,
		push,
	}
}
