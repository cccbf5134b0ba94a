using System;
using alnonex.t2sdk.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.t2sdk
{
    /// <summary>
    /// CT2Configinterface wrap CConfigInterface
    /// </summary>
    public partial class CT2Configinterface : IDisposable
    {
        /// <summary>
        /// Raw native configuration pointer. No null check is made when it is read or returned.
        /// </summary>
        internal unsafe CConfigInterface* m_config;

        /// <summary>
        /// 可以直接使用CConfigInterface 中的各个方法
        /// <br></br> 
        /// 
        /// setStringValue(char* pszNodeName, char* pszKey, char* pszValue);
        ///  设置配置文件的值 <br></br>
        /// ------------------- <br></br>
        /// getStringValue(char* pszNodeName, char* pszKey, char* ppszValue, int* lpiValueLen);
        ///  获得配置文件的值<br></br>
        /// ---------------------<br></br>
        /// getIntValue(char* pszNodeName, char* pszKey)
        ///  获得配置文件中指定节点中的值 <br></br>
        /// --------------------<br></br>
        /// getIntValue(char* pszNodeName, char* pszKey, int nDefvalue);
        ///  获得配置文件中指定节点中的值, 如果不存在, 则取默认值<br></br>
        /// -------------------<br></br>
        /// getStringValue(char* pszNodeName, char* pszKey, char* pszDefvalue);
        ///  获得节点中的值, 返回字符串, 以 \0 结束<br></br>
        /// ------------------- <br></br>
        /// 
        /// </summary>
        /// <returns></returns>
        public unsafe CConfigInterface* getConfig()
        {
            // Returns the stored pointer itself, not a copy. Callers share the native object with
            // this wrapper and should not keep using it after Dispose.
            return m_config;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                // Runs only on the disposing path. With t false the native object is not touched
                // here.
                wv();
            }
        }

        /// <summary>
        /// 托管对象销毁
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) must come before SuppressFinalize. If cleanup throws, the object stays
            // eligible for finalization.
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }

    }
}
