using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime;

namespace Weldalio.Util
{
    public static class HcryptEncryptUtilities
    {

     
        /// <summary>
        /// Copies a value's marshalled layout into a new array whose length is Marshal.SizeOf of T,
        /// so the result matches the unmanaged size, not the managed one.
        /// </summary>
        public static byte[] StructureToByte<T>(T structure)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] buffer = new byte[size];
            var ptr = Marshal.AllocHGlobal(size);
            try
            {
                // Passing false skips DestroyStructure, since the fresh AllocHGlobal block holds
                // no earlier structure to release.
                Marshal.StructureToPtr(structure, ptr, false);
                Marshal.Copy(ptr, buffer, 0, size);
            }
            finally
            {
                // Freed in finally so the unmanaged block is returned even when marshalling
                // throws.
                Marshal.FreeHGlobal(ptr);
            }
            return buffer;
        }

        
        /// <summary>
        /// byteArr must hold at least Marshal.SizeOf of T bytes; only that many leading bytes are
        /// read and any extra are ignored, while a shorter array makes the copy throw.
        /// </summary>
        public static T ByteArrayToStructure<T>(byte[] byteArr)
        {
            object structure = null;
            int size = Marshal.SizeOf(typeof(T));
            var allocIntPtr= Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(byteArr, 0, allocIntPtr, size);
                structure = Marshal.PtrToStructure(allocIntPtr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(allocIntPtr);
            }
            return (T)structure;
        }


        /// <summary>
        /// Copy the data of the specified length from the specified position of the original array to the target array. The data length of the target is 512 bytes.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="startIdx"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] Sub512ByteArray(this byte[] source, int startIdx, int length)
        {
            // The result is always 512 bytes with the tail left zero, so length must not exceed
            // 512 and startIdx plus length must stay within source.
            byte[] dest = new byte[512];
            for (int i = 0; i < length; i++)
            {
                dest[i] = source[startIdx + i];
            }
            return dest;
        }

        /// <summary>
        /// Copy the data of the specified length from the specified position of the original array to the target array. The data length of the target is the specified count.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="startIdx"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static byte[] SubByteArray(this byte[] source, int startIdx, int count)
        {
            // A count of zero gives an empty array; startIdx plus count past the end of source
            // throws IndexOutOfRangeException.
            byte[] dest = new byte[count];
            for (int i = 0; i < count; i++)
            {
                dest[i] = source[startIdx + i];
            }
            return dest;
        }

        /// <summary>
        /// Keeps each pinned handle keyed by its address so ReleaseMemeryAddress can free it later;
        /// the object stays pinned until then.
        /// </summary>
        static Dictionary<IntPtr, GCHandle> bup = new Dictionary<IntPtr, GCHandle>();

        public static IntPtr GetMemeryAddress(object o)
        {
            // Pinning throws for objects that are not blittable. Each call adds a new handle, and
            // a second pin of the same object can share an address, in which case the earlier
            // handle is freed and replaced.
            GCHandle handle = GCHandle.Alloc(o, GCHandleType.Pinned);
            IntPtr intptr = handle.AddrOfPinnedObject();
            if (bup.ContainsKey(intptr))
                bup[intptr].Free();
            bup[intptr] = handle;
            return intptr;
        }

        /// <summary>
        /// Addresses not in the dictionary are ignored, so releasing twice does nothing.
        /// </summary>
        public static void ReleaseMemeryAddress(IntPtr intPtr)
        {
            if (bup.ContainsKey(intPtr))
            {
                bup[intPtr].Free();
                bup.Remove(intPtr);
            }
        }

        public static byte[] charToByte(char c)
        {
            // Little-endian order, low byte first: 'A' (0x0041) gives { 0x41, 0x00 }.
            byte[] b = new byte[] { 0, (byte)((c & 0xFF00) >> 8) };
            b[0] = (byte)(c & 0xFF);
            return b;
        }

        /// <summary>
        /// A negative length returns the encoded bytes at their own size; otherwise the result is
        /// exactly length bytes, cut short or padded with zeros.
        /// </summary>
        public static byte[] StringToFixedLengthBytes(string data, int length = -1)
        {
            if(length < 0)
            {
                if(string.IsNullOrEmpty(data))
                    return new byte[0];

                byte[] bytes = Encoding.Default.GetBytes(data);
                return bytes;
            }

            byte[] retBytes = new byte[length];
            if(string.IsNullOrEmpty(data))
                return retBytes;


            byte[] sourceBytes = Encoding.Default.GetBytes(data);
            length = Math.Min(length, sourceBytes.Length);
            Array.Copy(sourceBytes, 0, retBytes, 0, length);

            return retBytes;
        }

        public static byte[] UnionBytesArray(params byte[][] bytesArray)
        {
            List<byte> allbytes = new List<byte>();
            foreach (byte[] bytes in bytesArray)
            {
                allbytes.AddRange(bytes);
            }
            return allbytes.ToArray();
        }

        /// <summary>
        /// Zero or negative lengths are skipped. Once the source runs out, later pieces come back
        /// empty, and any bytes left over are added as one final piece, so { 2, 3 } over 7 bytes
        /// gives pieces of 2, 3 and 2.
        /// </summary>
        public static List<byte[]> SplitBytesArray(byte[] bytes, params int[] bytesLengthArray)
        {
            List<byte[]> allbytes = new List<byte[]>();
            int startIndex = 0;
            foreach (int byteLen in bytesLengthArray)
            {
                if (byteLen > 0)
                {
                    int aviableLen = Math.Min(byteLen, bytes.Length - startIndex);
                    byte[] newbytes = new byte[aviableLen];
                    Array.Copy(bytes, startIndex, newbytes, 0, aviableLen);

                    startIndex += aviableLen;

                    allbytes.Add(newbytes);
                }
            }

            if(startIndex < bytes.Length)
            {
                int aviableLen = bytes.Length - startIndex;
                byte[] newbytes = new byte[aviableLen];
                Array.Copy(bytes, startIndex, newbytes, 0, aviableLen);

                allbytes.Add(newbytes);
            }
            return allbytes;
        }
        /// <summary>
        /// An out-of-range start gives an empty string, and a negative byteLength reads to the end;
        /// e.g. 10 bytes from index 4 decodes 6 bytes.
        /// </summary>
        public static string SubBytesToString(byte[] bytes, int startIndex, int byteLength = -1)
        {
            if(startIndex >= bytes.Length || startIndex < 0)
                return "";

            int availableLength = bytes.Length - startIndex;

            if(byteLength < 0)
                byteLength = int.MaxValue;

            byteLength = Math.Min(availableLength, byteLength);

            byte[] outbytes = new byte[byteLength];

            Array.Copy(bytes, startIndex, outbytes, 0, byteLength);

            return Encoding.Default.GetString(outbytes);
        }
    }
}
