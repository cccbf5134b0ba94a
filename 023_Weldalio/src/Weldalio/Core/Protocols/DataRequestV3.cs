/*
 * Keeps a V3 request entirely in its Parameters dictionary. Assigning RequestString replaces every
 * parameter with those parsed by ProtocolV3Rules, and reading it serialises them back. The
 * accessors read "method" and "instid" from the same dictionary. ToBinaryPack uses the
 * JSON-carrying pack form only when JsonString is non-empty.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
	/// <summary>
	/// 数据请求
	/// </summary>
	public class DataRequestV3 : DataRequest
	{
		public DataRequestV3() : base()
		{
		}

		/// <summary>
		/// 解析数据字符串创建协议
		/// </summary>
		public override string RequestString
		{
			get
			{
				return ProtocolV3Rules.ParameterDictionaryToString(Parameters);
			}
			set
			{
				// Clearing first stops keys from an earlier request string from surviving into the
				// new one.
				Parameters.Clear();
				IDictionary<string, string> para_dir = ProtocolV3Rules.StringToParameterDictionary(value);
				foreach (var item in para_dir)
				{
					((ICollection<KeyValuePair<string, string>>)Parameters).Add(item);
				}
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		internal DataRequestV3(string param_string)
		{
			// Assigning through the property makes the constructor run the same parsing as the
			// setter.
			this.RequestString = param_string;
		}

		/// <summary>
		/// 请求方法
		/// </summary>
		public string method_name
		{
			get
			{
				string method;
				// A missing method yields the placeholder "V3 UnknowName" rather than null.
				if (Parameters.TryGetValue("method", out method))
				{
					return method;
				}
				else return "V3 UnknowName";
			}
		}
		/// <summary>
		/// 产品ID
		/// </summary>
		public int instid
		{
			get
			{
				string insiid;
				if (Parameters.TryGetValue("instid", out insiid))
				{
					// A missing instid yields 0, but a non-numeric value makes Convert.ToInt32
					// throw.
					return Convert.ToInt32(insiid);
				}
				else return 0;
			}
		}

		/// <summary>
		/// 转换成二进制数据包
		/// </summary>
		/// <returns></returns>
		public override IBinaryPack ToBinaryPack()
		{
			if (String.IsNullOrEmpty(JsonString))
			{
				return ProtocolV3Rules.ParameterDictionaryToBinaryPack(Parameters);
			}
			else
			{
				// 发回请求数据包
				return ProtocolV3Rules.ParameterDictionaryToBinaryPackWidthJsonString(Parameters, JsonString);
			}
		}

		/// <summary>
		/// 方法
		/// </summary>
		internal string Method
		{
			// Unlike method_name, this reads the key directly with no fallback for a missing
			// "method".
			get { return this.Parameters["method"]; }
		}

		/// <summary>
		/// 实例ID
		/// </summary>
		public override int InstanceID
		{
			get
			{
				// Unlike instid, there is no default of 0 when the key is absent.
				return Convert.ToInt32(this.Parameters["instid"]);
			}
			set
			{
				// The value is stored as a string, so it is included in RequestString and in the
				// binary pack.
				this.Parameters["instid"] = value.ToString();
			}
		}
	}
}
