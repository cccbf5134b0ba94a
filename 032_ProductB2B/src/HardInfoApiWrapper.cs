/*
 * Declares P/Invoke entry points into HardInfoDll.dll for hardware and network queries, each
 * taking a caller-supplied unmanaged buffer pointer and its size and returning an int from the
 * native call. The caller allocates and frees every buffer. The two-argument HI_GetMACInfo
 * overload forwards to the three-argument import, passing a type mask built from the class
 * constants.
 */
using System;
using System.Runtime.InteropServices;

namespace Product.B2B
{
    class HardInfoApiWrapper
    {
        public static readonly uint MAC_MASK = 0xFF;
        public static readonly uint MAC_VIRTUAL = 0x08; //  虚拟网卡 

        [DllImport("HardInfoDll.dll",
               EntryPoint = "DLL_HI_C_GetHDDInfo",
               CallingConvention = CallingConvention.StdCall)]
        public extern static int HI_GetHDDInfo(
                IntPtr pszHDDInfo,
                Int32 lSize);

        [DllImport("HardInfoDll.dll",
               EntryPoint = "DLL_HI_C_GetCPUSerial",
               CallingConvention = CallingConvention.StdCall)]
        public extern static int HI_GetCPUSerial(
                IntPtr pszCPUSerial,
                Int32 lSize);

        [DllImport("HardInfoDll.dll",
                EntryPoint = "DLL_HI_C_GetMACInfo",
                CallingConvention = CallingConvention.StdCall)]
        public extern static int HI_GetMACInfo(
                IntPtr pszCPUSerial,
                Int32 lSize,
                UInt32 type);


        public static int HI_GetMACInfo(IntPtr inptr, Int32 lSize)
        {
            // XOR clears only the virtual-adapter bit from the full mask, so 0xFF ^ 0x08 gives
            // 0xF7.
            uint type = MAC_MASK ^ MAC_VIRTUAL;
            return HI_GetMACInfo(inptr, lSize, type);
        }


        [DllImport("HardInfoDll.dll",
               EntryPoint = "DLL_HI_C_GetLocalIP",
               CallingConvention = CallingConvention.StdCall)]
        public extern static int HI_GetLocalIP(
                IntPtr    pszLocalIP,
                Int32  lSize);

        [DllImport("HardInfoDll.dll",
              EntryPoint = "DLL_HI_C_GetHardInfo",
              CallingConvention = CallingConvention.StdCall)]
        public extern static int HI_GetHardInfo(
            IntPtr pszHardInfo,
            Int32 lSize
            );


    }
}
