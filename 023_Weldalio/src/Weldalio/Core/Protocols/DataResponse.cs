using System;
using System.IO;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Protocols
{
	/// <summary>
	/// 数据响应包
	/// </summary>
	#region DataResponse
	public abstract class DataResponse
	{
		/// <summary>
		/// 获取该响应包的总大小
		/// </summary>
		public int Size { get { return ToBinaryPack().ToBytes().Length; } }

		/// <summary>
		/// 记录服务器发送响应包时间戳，单位毫秒
		/// </summary>
		public long ServerTS { get; set; }

		/// <summary>
		/// 记录服务端有效数据压缩后的Size
		/// </summary>
		public int ServerCompressedSize { get; set; }

		#region override

		/// <summary>
		/// 转换成字符串
		/// </summary>
		/// <returns></returns>
		public abstract override string ToString();

		/// <summary>
		/// 克隆一份自己
		/// </summary>
		/// <returns></returns>
		public abstract DataResponse Clone();
		#endregion

		/// <summary>
		/// 打包成二进制数据包
		/// </summary>
		/// <returns></returns>
		public abstract BinaryPack ToBinaryPack();

		/// <summary>
		/// 从二进制数据包创建
		/// </summary>
		/// <param name="binary_pack"></param>
		/// <returns></returns>
		public static DataResponse FromBinaryPack(BinaryPack binary_pack)
		{
			// Only version V3 packs can be decoded; any other version throws
			// NotSupportedException.
			switch (binary_pack.Version)
			{
				case ProtocolRules.ProtocolVersionV3:
					return new DataResponseV3(binary_pack);
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// 从指定数据流中读取一份BinaryPack数据包，并创建一个该数据包的DataResponse对象
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public static DataResponse FromStream(Stream stream)
		{
			BinaryPack binary_pack = new BinaryPack();
			// Reads one pack from the stream; the stream is left positioned after it for the next
			// read.
			binary_pack.FillFromStream(stream);
			DataResponse response = FromBinaryPack(binary_pack);

			return response;
		}

		public abstract IResponse GetResponse();

		/// <summary>
		/// 实例ID
		/// </summary>
		public abstract int InstanceID { get; set; }

	}
	#endregion
}

namespace Weldalio.Core.Protocols
{
	/// <summary>
	/// 接口响应基础接口
	/// </summary>
	public interface IResponse
	{
		/// <summary>
		/// 实例ID
		/// </summary>
		int InstanceID { get; set; }


	}
}

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 市场初始化事件
    /// </summary>
    /// <param name="data_response"></param>
    public delegate void MarketInitialEventHandler(DataResponse data_response);
}
