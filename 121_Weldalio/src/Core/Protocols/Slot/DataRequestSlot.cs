using Weldalio.Core.Data;
using Weldalio.Util;

namespace Weldalio.Core.Protocols.Slot
{
    /// <summary>
    /// 記錄一個對 Server 所發出的資料請求所需的參數與相關屬性
    /// </summary>
    public class DataRequestSlot : DataRequest
    {
        private string _requestString;

        /// <summary>
        /// 取得請求的字串
        /// </summary>
        public override string RequestString
        {
            get
            {
                return _requestString;
            }
            set
            {
                // Setting a new request string clears the old parameters and assigns a fresh
                // InstanceID, so a reused object counts as a new request.
                this.Parameters.Clear();
                this._requestString = value;
                this.InstanceID = InstanceIDProvider.GetNext();
            }
        }

        /// <summary> 預設建構子 </summary>
        public DataRequestSlot()
            : base()
        {

        }

        /// <summary>
        /// 用<paramref name="param_string"/>建構此物件
        /// </summary>
        /// <param name="param_string">Server Request字串</param>
        internal DataRequestSlot(string param_string)
        {
            this.RequestString = param_string;
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        /// <returns>Always null.</returns>
        public override BinaryPack ToBinaryPack()
        {
            return default(BinaryPack);
        }
    }
}
