/*
 * Holds a call-auction quote reply as one DataTable merged from the response, plus an optional
 * dictionary of extra fields. When the response's extra dictionary carries full_code, that value
 * is copied into data_ex under the same key cast to Field. The parameterless constructor, used for
 * ranking, starts with a null table and an empty data_ex, and the table can then be set with
 * ReplaceDataTable.
 */
using System.Collections.Generic;
using System.Data;
using Weldalio.Configuration.Markets;
using AuctionTable=System.Collections.Generic.List<System.Collections.Generic.Dictionary<Weldalio.Configuration.Markets.Field, Weldalio.Core.FieldValue>>;

namespace Weldalio.Core {
	/// <summary>
	/// 包含了集合竞价行情的回包信息.
	/// </summary>
	public class AuctionReplyData {
		public AuctionReplyData(Weldalio.Core.Protocols.DataResponseV2 data_response) {
			this.Table = data_response.AsMergedSingleDataTable();
			Dictionary<QuoteField, FieldValue> quote_field_extra_datas = data_response.GetExtraDic();
			// data_ex is created only here, so an instance built from a response without full_code
			// keeps data_ex null and readers must check for that.
			if(quote_field_extra_datas.ContainsKey( QuoteFields.full_code )) {
				this.data_ex = new Dictionary<Field, FieldValue>();
				this.data_ex[(Field)QuoteFields.full_code] = quote_field_extra_datas[QuoteFields.full_code];
			}
		}
		/// <summary>
		/// 用于排行所用的"集合竞价"
		/// </summary>
		public AuctionReplyData() {
			this.Table = null;
			this.data_ex = new Dictionary<Field, FieldValue>();
		}
		public void ReplaceDataTable(DataTable table) {
			this.Table = table;
		}
		/// <summary>
		/// 行排序不重复
		/// </summary>
		public DataTable Table { get; internal set; }

		/// <summary>
		/// 可能会生成一些报价器扩展的字段.第一个字段表示"KEY_CODE"
		/// </summary>
		/// <example>
		/// 这些字段可以用Field.Key这种方式从Table中取出.目前code被固定的放在FIELD_ID_CODE的位置
		/// 请使用NCode==1调用报价器,否则该字段没有任何存在的必要
		/// </example>
		public Dictionary<Field, FieldValue> data_ex {
			get;
			set;
		}
	}
}
