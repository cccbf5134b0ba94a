/*
 * Wraps a GMS ResponsePack as an IBinaryPack so response handling can tie it back to the business
 * object that sent the request.
 */
using CSharpGMS.Business.Resposne;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// GMS响应包 封装，可导入
    /// </summary>
    public class GmsBinaryPack : IBinaryPack
    {
        private int _instanceID;

        /// <summary>
        /// 实例化ID，用来保持与业务类的对应关系
        /// </summary>
        public int InstanceID
        {
            get { return _instanceID; }
            set { _instanceID = value; }
        }

        private ResponsePack _sourcePack;

        /// <summary>
        /// 原始GMS响应包
        /// </summary>
        public ResponsePack SourcePack
        {
            get { return _sourcePack; }
            set { _sourcePack = value; }
        }

        /// <summary>
        /// 导入GMS响应包
        /// </summary>
        /// <param name="pack">GMS响应包</param>
        public void ImportPack(ResponsePack pack)
        {
            SourcePack = pack;

            // ContextId is an IntPtr, and ToInt32 throws OverflowException when its value does not
            // fit in an int.
            InstanceID = pack.ContextId.ToInt32();
        }
    }
}
