/*
 * Wraps one binary response pack, parsed into a BinaryPackLayoutV2 by FromBinaryPack, and presents
 * its payload as decompressed bytes, GBK or UTF-8 text, XML, DataSets, merged tables, row
 * dictionaries, per-security maps and stock order lists. Most views walk
 * PackLayout.DataSegmentOffsets and build one HxFile or HdFile per segment from the full pack
 * bytes. They pick push or response long conversion by whether InstanceID is zero. Many views
 * cache their first result in a private field, so later calls return the same object.
 * FromBinaryPack has to run before most members, because they read PackLayout without a null
 * check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Weldalio.Core.Common;
using Weldalio.Util;

#pragma warning disable CS1605

namespace Weldalio.Core.Protocols
{
	public class DataResponseV2 : DataResponse
	{
		public Security requestSecurity
		{
			get;
			set;
		}
		/// <summary>
		/// Parsed view of the pack; in the shown code it is assigned only by FromBinaryPack, and
		/// while it is null IsBad is true and InstanceID falls back to _InstanceID.
		/// </summary>
		private BinaryPackLayoutV2 PackLayout
		{
			get;
			set;
		}
		/// <summary>
		/// Cache for GetExtraDic, taken from the first data segment only.
		/// </summary>
		private Dictionary<QuoteField, FieldValue> _ExtraDic;
		/// <summary>
		/// Once a layout exists its InstanceID wins, so the setter only changes the value seen
		/// while PackLayout is null.
		/// </summary>
		public override int InstanceID
		{
			get
			{
				if (PackLayout == null)
				{
					return _InstanceID;
				}
				return PackLayout.InstanceID;
			}
			set
			{
				_InstanceID = value;
			}
		}
		/// <summary>
		/// These format flags dereference PackLayout directly and so need FromBinaryPack to have
		/// run.
		/// </summary>
		public bool IsString
		{
			get
			{
				return PackLayout.DataFormat == DataFormatV2.GbkString;
			}
		}
		public bool IsHxFile
		{
			get
			{
				return PackLayout.DataFormat == DataFormatV2.HxFile;
			}
		}
		public bool IsBinary
		{
			get
			{
				return PackLayout.DataFormat == DataFormatV2.Binary;
			}
		}
		public bool IsCompress
		{
			get
			{
				// Any non-zero method counts as compressed, including methods DecompressedBytes
				// does not handle.
				return PackLayout.CompressionMethod != 0;
			}
		}
		public int Size
		{
			get
			{
				// Measures the whole original pack, header included, not just the payload.
				return PackLayout._OriginalPack.FullBytes.Length;
			}
		}
		private bool IsInsertPool;
		/// <summary>
		/// Write-only switch: when true, AsOriginalDataSet and AsListDictionary build candle
		/// tables. It must be set before the first AsOriginalDataSet call, because that result is
		/// cached.
		/// </summary>
		public bool IsCandleData { set { _IsCandleData = value; } }
		private bool _IsCandleData = false;
		/// <summary>
		/// Cache for GetDataSetToDictionaryList, built once from the merged table.
		/// </summary>
		private List<Dictionary<Field, FieldValue>> convert_dic;
		/// <summary>
		/// The payload starts with a 4-byte length at DataStart, followed by DataLength - 4
		/// compressed bytes; for example, DataStart 40 and DataLength 104 decompress 100 bytes from
		/// offset 44. Only Zlib and Snappy are handled; other methods throw. The cache is set only
		/// after a successful decompression, so a throw leaves it null and the next read retries.
		/// </summary>
		internal unsafe byte[] DecompressedBytes
		{
			get
			{
				if (_DecompressedBytes == null)
				{
					fixed (byte* RawBytes = PackLayout.FullPack.FullBytes)
					{
						if (PackLayout.CompressionMethod == CompressMethodV2.Zlib)
						{
							int orgLength = BitConverter.ToInt32(PackLayout.FullPack.FullBytes, PackLayout.DataStart);
							byte[] result = PackUnzipper.DecompressZipBytes(PackLayout.FullPack.FullBytes, PackLayout.DataStart + 4, PackLayout.DataLength - 4);
							_DecompressedBytes = result;
						}
						else
						{
							if (PackLayout.CompressionMethod != CompressMethodV2.Snappy)
							{
								throw new NotImplementedException("Unknown compress method.");
							}
							int orgLength = BitConverter.ToInt32(PackLayout.FullPack.FullBytes, PackLayout.DataStart);
							byte[] result = PackUnzipper.DecompressSnappyBytes(PackLayout.FullPack.FullBytes, PackLayout.DataStart + 4, PackLayout.DataLength - 4);
							_DecompressedBytes = result;
						}
					}
				}
				return _DecompressedBytes;
			}
		}
		public override bool IsPushResponse
		{
			get
			{
				// A zero instance ID marks an unsolicited push rather than a reply to a request.
				return InstanceID == 0;
			}
		}
		/// <summary>
		/// Built once and cached. String payloads map three response types to fixed keys. All other
		/// types get a key made from the response type, its shared parameter name and the market of
		/// the first security found in the payload.
		/// </summary>
		public override DataPushKey PushKey
		{
			get
			{
				if (_PushKey != null)
				{
					return _PushKey;
				}
				_PushKey = new DataPushKey();
				if (PackLayout.DataFormat == DataFormatV2.GbkString)
				{
					if (PackLayout.ResponseInfo.BizRspType == 10124)
					{
						_PushKey.SharedKey = "MarketAutoPush";
					}
					if (PackLayout.ResponseInfo.BizRspType == 10123)
					{
						_PushKey.SharedKey = "KickUsers";
					}
					if (PackLayout.ResponseInfo.BizRspType == 10100)
					{
						_PushKey.SharedKey = "OldMarketAutoPush";
					}
					// For a string response type outside these three, SharedKey keeps whatever a
					// new DataPushKey holds, and Remarks copies it.
					_PushKey.Remarks = _PushKey.SharedKey;
				}
				else
				{
					Security Security = Security.BadSecurity;
					if (PackLayout.ResponseInfo.BizRspType == 10204 || PackLayout.ResponseInfo.BizRspType == 10205)
					{
						// For these types the first order record supplies market and code; an
						// empty list makes First throw, which is swallowed and leaves BadSecurity.
						List<StockOrderData> data = AsStockOrderDataList();
						try
						{
							string code = data.First().code;
							Security = new Security(Market.ParseFromOldID(Convert.ToInt16(data.First().Market)), code);
						}
						catch (Exception)
						{
						}
					}
					else if (PackLayout.ResponseInfo.BizRspType == 10101 || PackLayout.ResponseInfo.BizRspType == 10122)
					{
						Dictionary<QuoteField, FieldValue> dic = GetExtraDic();
						try
						{
							if (dic != null)
							{
								Security = new Security(dic[QuoteFields.full_code].ValueAsString());
							}
						}
						catch (Exception)
						{
						}
					}
					else if (PackLayout.ResponseInfo.BizRspType == 10001)
					{
						// The first security in the change map is used, and DelayInfo is filled as
						// a side effect for this type only.
						Dictionary<Security, List<QuoteField>> push_changed = AsPushChanged();
						if (push_changed.Count > 0)
						{
							Security = push_changed.First().Key;
						}
						DelayInfo = GetDelayInfo();
					}
					else
					{
						// Any other type takes the security from the first row of the first table.
						DataSet data_set = AsOriginalDataSet();
						DataTable data_table = data_set != null && data_set.Tables.Count > 0 ? data_set.Tables[0] : null;
						Security = GetTableSecurity(data_table);
					}
					// Fallback to the full code in the extra fields; when GetExtraDic returns null
					// the null-conditional call is skipped and fv keeps bad_value.
					if (Security.IsNullOrBad(Security))
					{
						FieldValue fv = FieldValue.bad_value;
						GetExtraDic()?.TryGetValue(QuoteFields.full_code,out fv);
						if (fv.TryValueAsString(out string full_code_value))
						{
							Security = new Security(full_code_value);
						}
					}
					RequestTypeV2 type = new RequestTypeV2(PackLayout.ResponseInfo.BizRspType);
					// For response type T with shared parameter P and market M this yields
					// "v2_push_T_P_M".
					string str = $"v2_push_{PackLayout.ResponseInfo.BizRspType}_{type.Info.SharedParamName}_{Security.Market}";
					_PushKey.SharedKey = str;
					_PushKey.Remarks = type.Info.Remarks;
				}
				return _PushKey;
			}
		}
		/// <summary>
		/// A pack with no layout or with zero total record length counts as empty, and most readers
		/// return early on it.
		/// </summary>
		public override bool IsBad
		{
			get
			{
				if (PackLayout == null || PackLayout.ResponseInfo.TotalRecordsLength == 0)
				{
					return true;
				}
				return false;
			}
		}
		private byte[] _DecompressedBytes;
		private DataPushKey _PushKey;
		public object requestInfo;
		/// <summary>
		/// Dispatches on the payload format; bad packs give an empty string before any parsing.
		/// </summary>
		public override string ToXml()
		{
			if (IsBad)
			{
				return string.Empty;
			}
			switch (PackLayout.DataFormat)
			{
				case DataFormatV2.HxFile:
					return ToXmlAsHxFile();
				case DataFormatV2.GbkString:
					return ToXmlAsGbkStringFormatted();
				case DataFormatV2.Binary:
					return ToXmlAsInfoFormatted();
				default:
					if (PackLayout.ResponseInfo.TotalRecordsLength == 0)
					{
						return string.Empty;
					}
					return $"Unexpected Format : {PackLayout.DataFormat}.";
			}
		}
		internal string ToXmlAsHxFile()
		{
			if (PackLayout.DataFormat != DataFormatV2.HxFile)
			{
				return string.Empty;
			}
			return _ToXmlAsHxFile();
		}

		/// <summary>
		/// Writes the data only, without schema. AsOriginalDataSet returns null only when
		/// PackLayout is null, a case ToXml filters out through IsBad.
		/// </summary>
		private string _ToXmlAsHxFile()
		{
			DataSet data_set = AsOriginalDataSet();
			string xml = string.Empty;
			using (StringWriter writer = new StringWriter())
			{
				data_set.WriteXml(writer, XmlWriteMode.IgnoreSchema);
				xml = writer.ToString();
			}
			return xml;
		}

		/// <summary>
		/// The payload starts with a 4-byte size N. When N exceeds 4 and is not the entire
		/// remainder, the ASCII bytes after that N-byte block are returned; for example, DataLength
		/// 60 and N 40 give 16 bytes from DataStart + 44. Any read error yields an empty string.
		/// </summary>
		internal unsafe string GetDelayInfo()
		{
			try
			{
				int nameSize = 0;
				nameSize = BitConverter.ToInt32(PackLayout.FullPack.FullBytes, PackLayout.DataStart);
				if (nameSize > 4 && nameSize != PackLayout.DataLength - 4)
				{
					return Encoding.ASCII.GetString(PackLayout.FullPack.FullBytes, PackLayout.DataStart + nameSize + 4, PackLayout.DataLength - nameSize-4);
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// Parses every segment but keeps only the first one's extra fields. Returns null for a bad
		/// pack, for no segments, or when segment parsing throws. A successful result is cached.
		/// </summary>
		internal Dictionary<QuoteField, FieldValue> GetExtraDic()
		{
			if (IsBad)
			{
				return null;
			}
			if (_ExtraDic != null)
			{
				return _ExtraDic;
			}
			List<HxFile> hxFiles = new List<HxFile>();
			try
			{
				if (hxFiles.Count == 0)
				{
					HxLongConversion _hxlong_conversion = HxLongConversion.AsResponse;
					if (IsPushResponse)
					{
						_hxlong_conversion = HxLongConversion.AsPush;
					}
					foreach (int offset in PackLayout.DataSegmentOffsets)
					{
						HxFile _hxFile = new HxFile(PackLayout.FullPack.FullBytes, offset, _hxlong_conversion);
						hxFiles.Add(_hxFile);
					}
				}
				if (hxFiles.Count == 0)
				{
					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
			_ExtraDic = hxFiles.First().AsExtraFields();
			return _ExtraDic;
		}
		/// <summary>
		/// Layout after the 4-byte prefix is an InfoHead with ItemCount, then per item an InfoItem
		/// header followed by four GBK strings whose lengths that header gives.
		/// </summary>
		internal string ToXmlAsInfoFormatted()
		{
			byte[] bDecompressed = DecompressedBytes;
			if (bDecompressed == null || bDecompressed.Length < 4 + Marshal.SizeOf<InfoHead>())
			{
				return string.Empty;
			}
			InfoHead head = bDecompressed.BytesToStruct<InfoHead>(4);
			ushort infoCount = head.ItemCount;
			List<InfoContent> contents = new List<InfoContent>();
			int position = 4 + Marshal.SizeOf(head);
			for (int i = 0; i < infoCount; i++)
			{
				// Stops when too few bytes remain for another InfoItem header; this check does not
				// cover the strings after it.
				if (position < 0 || position > bDecompressed.Length - Marshal.SizeOf<InfoItem>())
				{
					break;
				}
				InfoContent content = new InfoContent();
				InfoItem info = bDecompressed.BytesToStruct<InfoItem>(position);
				position += Marshal.SizeOf(info);
				content.Name = WeldalioHelper.GbkEncoding.GetString(bDecompressed, position, info.NameLength);
				position += info.NameLength;
				content.Url = WeldalioHelper.GbkEncoding.GetString(bDecompressed, position, info.UrlLength);
				position += info.UrlLength;
				content.Extra = WeldalioHelper.GbkEncoding.GetString(bDecompressed, position, info.ExtraLength);
				position += info.ExtraLength;
				content.Appendix = WeldalioHelper.GbkEncoding.GetString(bDecompressed, position, info.AppendixLength);
				contents.Add(content);
				position += info.AppendixLength;
			}
			return string.Empty;
		}
		internal string ToXmlAsGbkStringFormatted()
		{
			return "\n<DataString>" + AsString() + "</DataString>";
		}
		public byte[] AsBytes()
		{
			return DecompressedBytes;
		}
		/// <summary>
		/// Uncompressed payloads skip the 4-byte prefix and decode the rest as GBK. Compressed ones
		/// read a length L from the first 4 decompressed bytes and decode bytes 4 to L + 3; for
		/// example, L 12 decodes bytes 4 to 15. Bad packs return a fixed message instead.
		/// </summary>
		public override unsafe string AsString()
		{
			if (IsBad)
			{
				return "空包，AsString失败";
			}
			if (PackLayout.CompressionMethod == CompressMethodV2.None)
			{
				if (PackLayout.DataLength == 0)
				{
					return string.Empty;
				}
				return WeldalioHelper.GbkEncoding.GetString(PackLayout.FullPack.FullBytes, PackLayout.DataStart + 4, PackLayout.DataLength - 4);
			}
			else
			{
				{
					int length = BitConverter.ToInt32(DecompressedBytes, 0);

					if (length > 0)
					{
						// UTF-8 is used only when requestInfo reads "hk_connect" and the request
						// ID is 1007; every other case is GBK.
						if (requestInfo != null && requestInfo.ToString() == "hk_connect")
						{
							if ((Request as DataRequestV2).RequestType.RequestID == 1007)
							{
								return Encoding.UTF8.GetString(DecompressedBytes, 4, length);
							}
						}
						return WeldalioHelper.GbkEncoding.GetString(DecompressedBytes, 4, length);
					}
					else
					{
						return string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Matches by substring on the column name and returns the first hit in column order. Text
		/// such as "Field_1" would therefore also match a column named "Field_10".
		/// </summary>
		public static DataColumn QuoteFieldToDataColumn(DataTable table, QuoteField field)
		{
			foreach (DataColumn column in table.Columns)
			{
				if (column.ColumnName.Contains($"{field}"))
				{
					return column;
				}
			}
			return null;
		}


		private bool IsUnLoad()
		{
			return !IsInsertPool;
		}
		private int _InstanceID = -1;
		/// <summary>
		/// Starts empty, so the first GetListDictionary call fills it; an empty result is rebuilt
		/// on every call.
		/// </summary>
		private List<Dictionary<Field, FieldValue>> GetDictionaryListCache = new List<Dictionary<Field, FieldValue>>();
		public List<Dictionary<Field, FieldValue>> GetDataSetToDictionaryList()
		{
			if (convert_dic == null)
			{
				convert_dic = AsMergedSingleDataTable().DataSetToDictionaryList();
			}
			return convert_dic;
		}
		private object _async = new object();
		/// <summary>
		/// Errors are logged and the previous cache, possibly empty, is returned instead of
		/// throwing.
		/// </summary>
		public List<Dictionary<Field, FieldValue>> GetListDictionary()
		{
			try
			{
				if (GetDictionaryListCache == null || !GetDictionaryListCache.Any())
				{
					GetDictionaryListCache = AsListDictionary();
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetListDictionary Error:" + ex.Message + " " + ex.StackTrace, true);
			}
			return GetDictionaryListCache;
		}

		/// <summary>
		/// Filled by PushKey for one push type; otherwise stays empty.
		/// </summary>
		public string DelayInfo = "";

		(bool exist, int index) GetOrAddIndex(Dictionary<Field, FieldValue> rowVal, Hashtable indexs, string keyName, int resultNumber)
		{
			// Finds the row key whose text equals keyName. The first row holding a given value
			// records resultNumber and returns (false, -1); later rows with that value return
			// (true, stored index). A missing key returns (false, 0).
			Field? key = rowVal.Keys.FirstOrDefault(t => $"{t}" == keyName);
			if (key == null) return (false, 0);

			if (!rowVal.TryGetValue(key, out FieldValue value)) return (false, 0);

			// The Hashtable indexer yields null for an absent key, which the nullable cast keeps
			// as "not seen".
			int? index = (int?)indexs[value];
			if (!index.HasValue)
			{
				indexs.Add(value, resultNumber);
				return (false, -1);
			}

			return (true, index.Value);
		}

		int GetMergeIndex(bool isMultiPack, Hashtable codeIndexs, Hashtable timeIndexs, int rowNumber, Dictionary<Field, FieldValue> rowVal, int resultNumber)
		{
			// Single-segment packs always append. Both lookups run so every row registers its code
			// and time. A repeated code wins over a repeated time, and otherwise rowNumber is
			// used; for example, a Field_5 value first stored at 3 returns 3.
			if (!isMultiPack) return -1;

			var code = GetOrAddIndex(rowVal, codeIndexs, "Field_5", resultNumber);
			var openTime = GetOrAddIndex(rowVal, timeIndexs, "Field_1", resultNumber);
			if (code.exist)
			{
				return code.index;
			}

			if (openTime.exist)
			{
				return openTime.index;
			}

			return rowNumber;
		}

		/// <summary>
		/// Negative or out-of-range indexes append the row. Otherwise fields are copied into the
		/// existing row, and TryAdd keeps values already there.
		/// </summary>
		void Merge(List<Dictionary<Field, FieldValue>> result, int index, Dictionary<Field, FieldValue> val)
		{
			if (index < 0)
			{
				result.Add(val);
				return;
			}

			if (index >= result.Count)
			{
				result.Add(val);
				return;
			}

			val.Aggregate(result, (total, next) =>
			{
				total[index].TryAdd(next.Key, next.Value);
				return total;
			});
		}

		(List<HxFile> data, int count) ParsePackages()
		{
			// count sums RecordCount over every segment, bad ones included, and serves only as a
			// capacity hint; null offsets give an empty list.
			HxLongConversion hxlong_conversion = HxLongConversion.AsResponse;
			if (IsPushResponse)
			{
				hxlong_conversion = HxLongConversion.AsPush;
			}
			int count = 0;
			List<HxFile> new_hxfiles = new List<HxFile>();
			PackLayout.DataSegmentOffsets?.Aggregate(new_hxfiles, (total, offset) =>
			{
				HxFile _hxFile = new HxFile(PackLayout.FullPack.FullBytes, offset, hxlong_conversion);
				count += _hxFile.Head.RecordCount;
				total.Add(_hxFile);
				return total;
			});
			return (new_hxfiles, count);
		}

		public List<Dictionary<Field, FieldValue>> AsListDictionary()
		{
			Func<bool, Hashtable, Hashtable, int, Dictionary<Field, FieldValue>, int, int> getMergeIndex = (bool isMultiPack, Hashtable codeIndexs, Hashtable timeIndexs, int rowNumber, Dictionary<Field, FieldValue> rowVal, int resultNumber) => GetMergeIndex(isMultiPack, codeIndexs, timeIndexs, rowNumber, rowVal, resultNumber);
			Action<List<Dictionary<Field, FieldValue>>, int, Dictionary<Field, FieldValue>> merge = (List<Dictionary<Field, FieldValue>> result, int index, Dictionary<Field, FieldValue> val) => Merge(result, index, val);

			var packages = ParsePackages();
			List<Dictionary<Field, FieldValue>> result = new List<Dictionary<Field, FieldValue>>(packages.count);
			Hashtable codeIndexs = new Hashtable(packages.count);
			Hashtable timeIndexs = new Hashtable(packages.count);
			// Rows from different segments are merged only when the pack holds more than one
			// segment.
			bool isMultiPack = PackLayout.DataSegmentOffsets != null && PackLayout.DataSegmentOffsets.Count > 1;

			return packages.data.Aggregate(result, (total, hxFile) =>
			{
				// Segments of unknown version or marked bad contribute no rows.
				if (hxFile.Version != HxVersion.UnKnow && !hxFile.IsBad)
				{
					hxFile.AsDicList(isMultiPack, total, codeIndexs, timeIndexs, _IsCandleData, getMergeIndex, merge);
				}
				return total;
			});
		}


		private DataTable merged_data_table;
		/// <summary>
		/// The first table is copied and later tables are merged into it. Merging is keyed on
		/// Field_5 when both tables have it, else on Field_1, else done by row position. The result
		/// is cached, while empty or null data returns a fresh uncached table.
		/// </summary>
		public override DataTable AsMergedSingleDataTable()
		{
			if (merged_data_table != null)
			{
				return merged_data_table;
			}

			DataSet origin_set = AsOriginalDataSet();
			if (origin_set == null)
			{
				return new DataTable();
			}

			foreach (DataTable table in origin_set.Tables)
			{
				if (merged_data_table == null)
				{
					merged_data_table = table.Copy();
				}
				else
				{
					#region 处理
					if (merged_data_table.Columns.IndexOf("Field_5") >= 0 && table.Columns.IndexOf("Field_5") >= 0)
					{
						// With primary keys set, DataTable.Merge updates rows whose key matches
						// and appends the rest.
						merged_data_table.PrimaryKey = new DataColumn[1] { merged_data_table.Columns["Field_5"] };
						table.PrimaryKey = new DataColumn[1] { table.Columns["Field_5"] };
						merged_data_table.Merge(table);
					}
					else if (merged_data_table.Columns.IndexOf("Field_1") >= 0 && table.Columns.IndexOf("Field_1") >= 0)
					{
						merged_data_table.PrimaryKey = new DataColumn[1] { merged_data_table.Columns["Field_1"] };
						table.PrimaryKey = new DataColumn[1] { table.Columns["Field_1"] };
						merged_data_table.Merge(table);
					}
					else
					{
						// Merging the clone adds only the missing columns. Row r of the new table
						// then fills row r of the merged one; with 3 merged rows and 5 new rows,
						// rows 3 and 4 are not copied.
						merged_data_table.Merge(table.Clone());

						int r = 0;

						foreach (DataRow row in merged_data_table.Rows)
						{
							if (r < table.Rows.Count)
							{
								DataRow dr = table.Rows[r];

								foreach (DataColumn col in table.Columns)
								{
									row[col.ColumnName] = dr[col.ColumnName];
								}
							}

							r++;
						}
					}
					#endregion
				}
			}

			if (merged_data_table == null)
			{
				return new DataTable();
			}
			return merged_data_table;
		}

		private Dictionary<Security, List<QuoteField>> push_changed;
		/// <summary>
		/// Runs under the shared lock, so concurrent callers build the map once. It reads
		/// known-version segments until ResponseInfo.RecordCount of them are kept.
		/// </summary>
		public override Dictionary<Security, List<QuoteField>> AsPushChanged()
		{
			lock (_async)
			{
				if (push_changed != null)
				{
					return push_changed;
				}
				//(Security -> PushChangedFields) dictionary;
				push_changed = new Dictionary<Security, List<QuoteField>>();
				List<HxFile> hxFiles = new List<HxFile>();
				if (hxFiles.Count == 0)
				{
					if (PackLayout == null)
					{
						return push_changed;
					}
					HxLongConversion _hxlong_conversion = HxLongConversion.AsResponse;
					if (IsPushResponse)
					{
						_hxlong_conversion = HxLongConversion.AsPush;
					}
					int idx = 0;
					foreach (int offset in PackLayout.DataSegmentOffsets)
					{
						HxFile _hxFile = new HxFile(PackLayout.FullPack.FullBytes, offset, _hxlong_conversion);
						if (_hxFile.Version == HxVersion.UnKnow)
						{
							continue;
						}
						hxFiles.Add(_hxFile);
						idx++;
						// With RecordCount 2 and three known segments only the first two are read;
						// a count of zero or less still keeps one.
						if(idx >= PackLayout.ResponseInfo.RecordCount){ break; }
					}
				}
				hxFiles.ForEach(it => it.RecordChanged(push_changed));
				//result
				return push_changed;
			}
		}

		/// <summary>
		/// Unlike AsPushChanged this is not cached, and every call builds a fresh map.
		/// </summary>
		public Dictionary<Security, Dictionary<Field, object>> AsSecurityDic()
		{
			lock (_async)
			{
				Dictionary<Security, Dictionary<Field, object>> data = new Dictionary<Security, Dictionary<Field, object>>();

				List<HxFile> hxFiles = new List<HxFile>();
				if (hxFiles.Count == 0)
				{
					if (PackLayout == null)
					{
						return data;
					}
					HxLongConversion _hxlong_conversion = HxLongConversion.AsResponse;
					if (IsPushResponse)
					{
						_hxlong_conversion = HxLongConversion.AsPush;
					}
					foreach (int offset in PackLayout.DataSegmentOffsets)
					{
						HxFile _hxFile = new HxFile(PackLayout.FullPack.FullBytes, offset, _hxlong_conversion);
						if (_hxFile.Version == HxVersion.UnKnow)
						{
							continue;
						}
						hxFiles.Add(_hxFile);
					}
				}
				hxFiles.ForEach(it => it.RecordToDic(data));
				//result
				return data;
			}
		}

		#region Stock_Order
		/// <summary>
		/// Parses each segment as an HdFile and concatenates the orders of those not flagged bad.
		/// </summary>
		public override List<StockOrderData> AsStockOrderDataList()
		{
			List<StockOrderData> items = new List<StockOrderData>();
			foreach (int offset in PackLayout.DataSegmentOffsets)
			{
				HdFile _hdFile = new HdFile(PackLayout.FullPack.FullBytes, offset);
                if (!_hdFile.isBad)
                {
					items.AddRange(_hdFile.AsStockOrderDataList());
				}
			}
			return items;
		}
        #endregion
        private DataSet _data_set;
		/// <summary>
		/// Cached after the first build. Returns null, uncached, while PackLayout is null, and
		/// tables are named DataTable_0, DataTable_1 and so on in segment order.
		/// </summary>
		public DataSet AsOriginalDataSet()
		{
			if (_data_set != null)
			{
				return _data_set;
			}
			//(Security->Original Record Reponse);
			List<HxFile> hxFiles = new List<HxFile>();
			if (hxFiles.Count == 0)
			{
				if (PackLayout == null)
				{
					return _data_set;
				}
				HxLongConversion _hxlong_conversion = HxLongConversion.AsResponse;
				if (IsPushResponse)
				{
					_hxlong_conversion = HxLongConversion.AsPush;
				}
				foreach (int offset in PackLayout.DataSegmentOffsets)
				{
					HxFile _hxFile = new HxFile(PackLayout.FullPack.FullBytes, offset, _hxlong_conversion);
					if (_hxFile.Version == HxVersion.UnKnow)
					{
						continue;
					}
					hxFiles.Add(_hxFile);
				}
			}
			DataSet data_set = new DataSet
			{
				DataSetName = "HxFile"
			};
			IEnumerable<DataTable> enu;
			if (!_IsCandleData)
			{
				enu = hxFiles.Where(hx_file => !hx_file.IsBad && hx_file.AsDataTable() != null)
				.Select(hxf => hxf.AsDataTable());
			}
			else
			{
				enu = hxFiles.Where(hx_file => !hx_file.IsBad && hx_file.AsCandleDataTable() != null)
				.Select(hxf => hxf.AsCandleDataTable());
			}
			int num = 0;
			foreach (DataTable item in enu)
			{
				item.TableName = $"DataTable_{num++}";
			}
			data_set.Tables.AddRange(enu.ToArray());

			_data_set = data_set;

			return _data_set;
		}
		public override IBinaryPack ExportBinaryPack()
		{
			// Returns the pack the layout was built from, not a copy made here.
			return PackLayout._OriginalPack;
		}
		public override void FromBinaryPack(IBinaryPack binary_pack)
		{
			// The as cast passes null for packs that are not BinaryPack. Caches filled from an
			// earlier layout are left as they are.
			PackLayout = new BinaryPackLayoutV2(binary_pack as BinaryPack);
		}

		/// <summary>
		/// Reads Field_5 from the first row. A non-string cell becomes null through the as cast,
		/// and any constructor exception is swallowed, leaving BadSecurity.
		/// </summary>
		private Security GetTableSecurity(DataTable data_table)
        {
			if (data_table == null || data_table.Rows.Count == 0)
			{
				return Security.BadSecurity;
			}
			int code_index = data_table.Columns.IndexOf("Field_5");
			DataRow row = data_table.Rows[0];
			Security security = Security.BadSecurity;
            try
            {
                if (code_index >= 0)
                {
					security = new Security(row[code_index] as string);
				}
			}
			catch (Exception)
            {
            }
			return security;
		}

		/// <summary>
		/// Empty body: no cached view is cleared.
		/// </summary>
		public override void Reset()
		{
		}
	}
}
