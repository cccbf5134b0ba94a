using alnonex.t2sdk;
using alnonex.fileupdate.impl;

namespace alnonex.fileupdate
{
    /// <summary>
    /// CT2FileUpdateCallbackInterface  wrap CFileUpdateCallbackInterface
    /// </summary>
    public abstract  class CT2FileUpdateCallbackInterface
    {

        /// <summary>
        /// On_Recv_File_List 方法
        /// </summary>
        public abstract unsafe void OnRecvFileList(void* lpData, int nLength, string ErrInfo);


        /// <summary>
        /// On_ShowProcessBar 方法
        /// </summary>
        public abstract void OnShowProcessBar(int iOneFileProcessBar, int iTotalProcessBar, string ErrInfo);


        /// <summary>
        /// OnCancel 方法
        /// </summary>
        public abstract void OnCancel();
    }

}
