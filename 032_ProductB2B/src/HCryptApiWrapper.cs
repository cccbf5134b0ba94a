using System;
using System.Runtime.InteropServices;

namespace Product.B2B
{
    /// <summary>
    /// pinvoke调用hcrypt.dll接口
    /// </summary>
    internal static class HcryptApiWrapper
    {

        #region hash摘要算法接口

        /// <summary>
        /// 创建指定hash算法的环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCreate(int hashalg, IntPtr ctx);

        /// <summary>
        /// 释放hash指定算法的环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hashDestroy(IntPtr ctx);

        /// <summary>
        /// 复制hash算法环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCopy(IntPtr dst, IntPtr src);

        /// <summary>
        /// hash算法环境上下文初始化
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashInit(IntPtr ctx);

        /// <summary>
        /// hash算法环境上下文数据更新
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashUpdate(IntPtr ctx, IntPtr data, int datal);

        /// <summary>
        /// hash上下文数据最终处理，输出摘要结果
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashFinal(IntPtr ctx, ref Byte md, ref int mdl);

        /// <summary>
        /// 完成一次指定hash算法的摘要过程
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashData(IntPtr ctx, IntPtr data, int datal, ref Byte md, ref int mdl);

        /// <summary>
        /// 使用指定的hash算法，对一段数据计算其摘要值
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashAlgData(int hashalg, IntPtr data, int datal, ref Byte md, ref int mdl);

        /// <summary>
        /// 控制指定hash上下文算法，获得其测试向量，数据长度，上下文长度等属性
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        /// <summary>
        /// 控制指定hash算法，获得其测试向量，数据长度，上下文长度等属性
        /// </summary> 
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashAlgCtrl(int hashalg, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        #endregion


        #region hmac摘要算法过程

        /// <summary>
        /// 创建一个指定hmac摘要算法的环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacCreate(int hashalg, IntPtr ctx);

        /// <summary>
        /// 释放该hmac算法的环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hmacDestroy(IntPtr ctx);

        /// <summary>
        /// 初始化一个指定的hmac环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacInit(IntPtr ctx, IntPtr key, int keyl);

        /// <summary>
        /// 使用指定的hmac环境进行hmac摘要
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacUpdate(IntPtr ctx, IntPtr data, int datal);

        /// <summary>
        /// 指定的hmac摘要结束，并更新hamc摘要值（多段数据情况）
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacFinal(IntPtr ctx, ref Byte md, ref int mdl);

        /// <summary>
        /// 指定的hmac算法环境一次性完成，进行hmac摘要运算
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacData(IntPtr ctx, IntPtr key, int keyl, IntPtr data, int datal, ref Byte md, ref int mdl);

        /// <summary>
        /// 使用指定的util的hmac模式进行摘要运算
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacAlgData(int hashalg, IntPtr key, int keyl, IntPtr data, int datal, ref Byte md, ref int mdl);
        #endregion


        #region 对称密码算法过程
        /// <summary>
        /// 创建指定的对称密钥算法的环境
        /// </summary> 
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convCreate(int convalg, IntPtr ctx);

        /// <summary>
        /// 释放掉指定的对称密钥算法的环境
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void convDestroy(IntPtr ctx);


        /// <summary>
        /// 初始化上下文
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convInit(IntPtr ctx, ref Byte key, ref Byte iv, int enc);

        /// <summary>
        /// 对称密码上下文环境进行分段数据的加解密
        /// </summary> 
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convUpdate(IntPtr ctx, ref Byte inPara, int inl, ref Byte outPara, ref int outl);

        /// <summary>
        /// 对称密码的分段加解密运算结束处理
        /// </summary> 
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convFinal(IntPtr ctx, ref Byte outPara, ref int outl);


        /// <summary>
        /// 使用一次性进行数据的对称密码加解密
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convData(IntPtr ctx, ref Byte key, ref Byte iv, int enc, ref Byte inPara, int inl, ref Byte outPara, ref int outl);

        /// <summary>
        /// 对称密码算法EVP接口，控制对称密码环境接口
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);


        /// <summary>
        /// 对称密码算法EVP接口，控制对称密码算法接口
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convAlgCtrl(int convalg, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        /// <summary>
        /// 对称密码算法EVP接口，对称密码算法密钥派生接口
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int convBytesToKey(int hashalg, ref Byte data, int datal, ref Byte salt, int saltl, int count, ref Byte key, int keyl);

        #endregion


        #region 公钥密码算法

        /// <summary>
        /// 公钥密码创建
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcCreate(int pkcalg, ref IntPtr ctx);

        /// <summary>
        /// 公钥密码上下文环境释放
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pkcDestroy(IntPtr ctx);

        /// <summary>
        /// 使用公钥密码进行非对称密码方式加密
        /// </summary>
        /// <param name="inPara">结构HIS_PKC_KEY</param>
        /// <param name="inl">结构HIS_PKC_KEY的大小</param>
        /// <param name="outPara">输出缓冲区</param>
        /// <param name="outl">输出缓冲区长度,返回实际输出的数据长度</param>
        /// <param name="mode">加密模式</param>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode);

        /// <summary>
        /// 使用公钥密码进行非对称密码方式解密
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcDecrypt(IntPtr ctx, ref Byte inPara, int inl, ref Byte outPara, ref int outl, int mode);

        /// <summary>
        /// 使用公钥密码进行数字签名
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcSign(IntPtr ctx, int hashalg, ref Byte md, int mdl, ref Byte sig, ref int sigl);

        /// <summary>
        /// 使用公钥密码进行数字签名验证
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcVerify(IntPtr ctx, int hashalg, ref Byte md, int mdl, ref Byte sig, int sigl);

        /// <summary>
        /// 公钥密码环境控制
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        #endregion

        #region 安全随机数生成

        /// <summary>
        /// 种子函数
        /// </summary>
        /// <param name="buf">buf外部缓冲区首地址</param>
        /// <param name="bufl">buf外部缓冲区大小,小于16不调用随机源</param>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void randSeed(IntPtr buf, int bufl);

        /// <summary>
        /// 生成随机数函数
        /// </summary>
        /// <param name="buf">输出缓冲区</param>
        /// <param name="num">要求生成的字节数</param>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int randBytes(ref Byte buf, int num);

        #endregion

        #region 其他接口

        /// <summary>
        /// hash摘要算法初始化,需要行在进行摘要计算之前调用该函数
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hcryptInit();

        /// <summary>
        /// hash摘要算法退出处理,保证退出之前将不再使用hash摘要算法
        /// 不允许在该函数调用之后在调用任何的hash摘要算法接口
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptEnd();


        /// <summary>
        /// hash摘要算法内存释放
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptFree(IntPtr p);
        #endregion
    }
}
