/*
 * Declares static extern bindings to hcrypt.dll for hashing, HMAC, the conv family, the pkc
 * family, random bytes, and library start, end and free calls; the class holds no state. Every
 * entry uses the C calling convention and Int32 integers, so the caller cleans up the stack and
 * sizes stay 32 bits in both 32- and 64-bit processes. Results come back as Int32 return values,
 * through ref Int32 lengths, or in caller buffers passed as ref byte or IntPtr.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;


namespace Weldalio.Util
{
    /// <summary>
    /// libhcrypt使用时声明接口
    /// </summary>
    public class HcryptApiWrapper
    {
        /// <summary>
        /// The DLL is looked up on the first call of any of these methods, not when the class
        /// loads; if it cannot be found, that call throws DllNotFoundException.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashCreate(Int32 hashalg, IntPtr ctx);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hashDestroy(IntPtr ctx);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashCopy(IntPtr dst, IntPtr src);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashInit(IntPtr ctx);

        /// <summary>
        /// data is a raw pointer and datal its byte count, so a managed array has to be pinned or
        /// copied to unmanaged memory before the call.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashUpdate(IntPtr ctx, IntPtr data, Int32 datal);

        /// <summary>
        /// ref byte passes the address of a single byte; callers pass the first element of an
        /// array, as in ref md[0], so the native side writes into the whole array. mdl's address is
        /// passed so the native side can update the length.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashFinal(IntPtr ctx, ref byte md, ref Int32 mdl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashData(IntPtr ctx, IntPtr data, Int32 datal, ref byte md, ref Int32 mdl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashAlgData(Int32 hashalg, IntPtr data, Int32 datal, ref byte md, ref Int32 mdl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashCtrl(IntPtr ctx, Int32 type, Int32 arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hashAlgCtrl(Int32 hashalg, Int32 type, Int32 arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hmacCreate(Int32 hashalg, IntPtr ctx);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hmacDestroy(IntPtr ctx);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hmacInit(IntPtr ctx, IntPtr key, Int32 keyl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hmacUpdate(IntPtr ctx, IntPtr data, Int32 datal);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hmacFinal(IntPtr ctx, ref byte md, ref Int32 mdl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hmacData(IntPtr ctx, IntPtr key, Int32 keyl, IntPtr data, Int32 datal, ref byte md, ref Int32 mdl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hmacAlgData(Int32 hashalg, IntPtr key, Int32 keyl, IntPtr data, Int32 datal, ref byte md, ref Int32 mdl);

        /// <summary>
        /// As with hashCreate and hmacCreate, ctx is passed by value, so the native side can write
        /// through the pointer but cannot hand back a different one.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convCreate(Int32 convalg, IntPtr ctx);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void convDestroy(IntPtr ctx);

        /// <summary>
        /// key and iv are also ref byte, so each points at the first byte of a caller array.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convInit(IntPtr ctx, ref byte key, ref byte iv, Int32 enc);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convUpdate(IntPtr ctx, ref byte inPara, Int32 inl, ref byte outPara, ref Int32 outl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convFinal(IntPtr ctx, ref byte outPara, ref Int32 outl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convData(IntPtr ctx, ref byte key, ref byte iv, Int32 enc, ref byte inPara, Int32 inl, ref byte outPara, ref Int32 outl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convCtrl(IntPtr ctx, Int32 type, Int32 arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convAlgCtrl(Int32 convalg, Int32 type, Int32 arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        /// <summary>
        /// Every buffer here is a ref byte start address paired with an Int32 length, except count,
        /// which is a plain integer.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 convBytesToKey(Int32 hashalg, ref byte data, Int32 datal, ref byte salt, Int32 saltl, Int32 count, ref byte key, Int32 keyl);

        /// <summary>
        /// Unlike the other Create calls, ctx is passed by reference, so the native side can store
        /// a new context pointer in the caller's variable.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pkcCreate(Int32 pkcalg, ref IntPtr ctx);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pkcDestroy(IntPtr ctx);

        /// <summary>
        /// inPara marshals as an ANSI, NUL-terminated copy of the string, with inl given
        /// separately; outPara is a raw pointer the caller supplies.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pkcEncrypt(IntPtr ctx, [MarshalAs(UnmanagedType.LPStr)] string inPara, Int32 inl, IntPtr outPara, ref Int32 outl, Int32 mode);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pkcDecrypt(IntPtr ctx, ref byte inPara, Int32 inl, ref byte outPara, ref Int32 outl, Int32 mode);

        /// <summary>
        /// md and sig are ref byte starts of caller arrays; sigl is passed by reference here but by
        /// value in pkcVerify.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pkcSign(IntPtr ctx, Int32 hashalg, ref byte md, Int32 mdl, ref byte sig, ref Int32 sigl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pkcVerify(IntPtr ctx, Int32 hashalg, ref byte md, Int32 mdl, ref byte sig, Int32 sigl);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pkcCtrl(IntPtr ctx, Int32 type, Int32 arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);

        /// <summary>
        /// Takes a raw pointer and length and returns nothing.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void randSeed(IntPtr buf, Int32 bufl);

        /// <summary>
        /// Fills bytes starting at the address passed by ref, normally the first element of an
        /// array of at least num bytes.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 randBytes(ref byte buf, Int32 num);

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hcryptInit();

        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptEnd();

        /// <summary>
        /// Returns void, so no status comes back from this call.
        /// </summary>
        [DllImport("hcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptFree(IntPtr p);

    }
}
