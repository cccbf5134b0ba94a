/*
 * Wraps a GMS ResponsePack as an IBinaryPack. InstanceID comes from the pack's context id: a
 * request sent with InstanceID 42 becomes IntPtr 42, and a pack carrying ContextId 42 yields
 * InstanceID 42 again.
 */
using CSharpGMS.Business.Resposne;
using Weldalio.Core.Protocols.Slot;

namespace Weldalio.Core.Protocols.Slot.GMS
{
    public class GmsBinaryPack : IBinaryPack
    {
        public int InstanceID { get; set; }

        /// <summary>
        /// 這個就是GMS Server回傳的格式 裡面記錄著請求的狀態消息用來對請求封包的相應 同時放著用戶可搶到的回應訊息
        /// </summary>
        public ResponsePack SourcePack { get; set; }

        public void ImportPack(ResponsePack pack)
        {
            this.SourcePack = pack;
            this.InstanceID = pack.ContextId.ToInt32();
        }
    }
}
