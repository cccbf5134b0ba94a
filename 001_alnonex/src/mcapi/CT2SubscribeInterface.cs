using System;
using alnonex.mcapi.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.mcapi
{
    /// <summary>
    ///  CT2SubscribeInterface wrap CSubscribeInterface
    /// </summary>
    public partial class CT2SubscribeInterface : IDisposable
    {
        /// <summary>
        /// Raw native subscriber pointer, stored without a null check.
        /// </summary>
        internal unsafe CSubscribeInterface * m_lpSub;
        /// <summary>
        /// Keeps the managed callback reachable for as long as this wrapper is reachable.
        /// </summary>
        internal CT2SubCallbackInterface m_lpCallback;

        /// <summary>
        /// The wrapper shares the native object passed in. It does not copy it.
        /// </summary>
        public unsafe CT2SubscribeInterface(CSubscribeInterface *lpSub)
        {
            m_lpSub = lpSub;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                // Runs only on the disposing path. A false argument skips all cleanup.
                wu();
            }
        }

        /// <summary>
        /// 托管对象销毁
        /// </summary>
        public void Dispose()
        {
            // Cleanup first, then finalizer suppression. If cleanup throws, finalization is still
            // possible.
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }
   }

    /// <summary>
    /// 主题接收到的数据分为三部分
    /// </summary>
    public class tagSubscribeRecvData
    {
        /// <summary>
        /// 订阅时指定的自定义指针
        /// </summary>
        public unsafe void* lpFilterData;

        /// <summary>
        /// 订阅时指定的自定义指针的长度
        /// </summary>
        public int iFilterDataLen;

        /// <summary>
        /// 发送时发送方指定的自定义指针
        /// </summary>
        public unsafe void* lpAppData;

        /// <summary>
        /// 发送时发送方指定的自定义指针长度
        /// </summary>
        public int iAppDataLen;

        /// <summary>
        /// 主题名称
        /// </summary>
        public string szTopicName;
    }

    /// <summary>
    /// CT2SubCallbackInterface wrap CSubCallbackInterface
    /// </summary>
    public abstract class CT2SubCallbackInterface
    {

        /// <summary>
        /// OnReceived
        /// </summary>
        public abstract unsafe void OnReceived(CT2SubscribeInterface lpSub, int subscribeIndex, void* lpData, int nLength, tagSubscribeRecvData lpRecvData);


        /// <summary>
        /// OnRecvTickMsg
        /// </summary>
        public abstract void OnRecvTickMsg(CT2SubscribeInterface lpSub, int subscribeIndex, String TickMsgInfo);
    }

}
