/*
 * Routes compression and decompression requests to the application's registered compressor, and
 * supplies small bit and byte helpers for reading packed data. Each compression method first
 * checks that a compressor is present. It then wraps the source array, with an optional start
 * index and count, in a flow object. That flow goes to the compressor's Run together with an
 * action and an algorithm type. The bit helpers share state only through their ref arguments, so
 * the caller owns the current byte, the bit counter and the read pointer.
 */
using System;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Ability;
using Weldalio.Serialization;
using App.Text;
using CA = Weldalio.Core.Interfaces.CompressAction;
using CT = Weldalio.Core.Interfaces.CompressType;
using CP = Weldalio.Core.Interfaces.CompressParam;
using CF = Weldalio.Core.Interfaces.CompressFlow;
namespace App.Parsing
{
    class CompressionUtil
    {
        /// <summary>
        /// Read fresh on every access; it yields null when either the application ability or its
        /// compressor is absent.
        /// </summary>
        private static ICompressor Compressor
        {
            get => AppAbilityControler.ApplicationAbility?.Compressor;
        }

        /// <summary>
        /// Called first by each compression method, so a missing compressor surfaces as
        /// NotImplementedException rather than as a null dereference on Run.
        /// </summary>
        private static void CheckThrowCompressException()
        {
            if (Compressor is null)
            {
                throw new NotImplementedException(StringTable.GetString569());
            }
        }

        /// <summary>
        /// 以ZIP方式指定区段压缩
        /// </summary>
        /// <param name="SourceBytes"></param>
        /// <param name="StartIndex"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        internal static Byte[] CompressRange(byte[] SourceBytes, int StartIndex, int Count)
        {
            CheckThrowCompressException();
            var Flow = new CF { SourceBytes = SourceBytes, StartIndex = StartIndex, Count = Count };

            // Asks for SourceBytes from StartIndex for Count bytes to be compressed with the Zlib
            // type; any range checking is left to the compressor.
            return Compressor.Run(new CP(CA.Compress, CT.Zlib, Flow));
        }

        /// <summary>
        /// 以Rar方式指定区段压缩
        /// </summary>
        /// <param name="SourceBytes"></param>
        /// <param name="StartIndex"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        internal static Byte[] CompressRangeTyped(byte[] SourceBytes, int StartIndex, int Count)
        {
            CheckThrowCompressException();
            var Flow = new CF { SourceBytes = SourceBytes, StartIndex = StartIndex, Count = Count };
            // Builds the same range flow as CompressRange but selects the Snappy type.
            return Compressor.Run(new CP(CA.Compress, CT.Snappy, Flow));
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="SourceBytes"></param>
        /// <returns></returns>
        internal static Byte[] DecompressBytes(byte[] SourceBytes)
        {
            CheckThrowCompressException();
            // No index or count is set, so the flow keeps their default values; it uses the same
            // Snappy type as CompressRangeTyped.
            var Flow = new CF { SourceBytes = SourceBytes };
            return Compressor.Run(new CP(CA.Decompress, CT.Snappy, Flow));
        }

        /// <summary>
        /// 极简哈希：将三个字节混合为16位值
        /// </summary>
        /// <param name="b0"></param>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        internal static int MixBytes(ref byte b0, ref byte b1, ref byte b2)
        {
            // Shifts bind tighter than XOR, so this is b0 ^ (b1<<7) ^ (b2<<11) kept to the low 16
            // bits; for b0=b1=b2=1 it gives 1^128^2048 = 2177.
            return (((int)b0 ^ (int)b1 << 7 ^ (int)b2 << 11) & 65535);
        }

        /// <summary>
        /// 该方式每次从内存块中读取4个字节形成uint32数据
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        internal unsafe static uint ReadUInt32BigEndian(byte* p)
        {
            // Takes p[0] as the most significant byte, so bytes 12 34 56 78 give 0x12345678; four
            // bytes must be readable, and the caller's pointer does not move because p is a copy.
            uint r;
            {
                r = *(p++);
                r <<= 8;
                r |= *(p++)&0xffu;
                r <<= 8;
                r |= *(p++)&0xffu;
                r <<= 8;
                r |= *(p++)&0xffu;
            }
            return r;
        }

        /// <summary>
        /// 每routine执行一步，并覆盖块
        /// </summary>
        /// <param name="previousBlock"></param>
        /// <param name="cloneBlock"></param>
        /// <param name="leftToRoutine"></param>
        /// <param name="dataPoint"></param>
        internal unsafe static void NextBit(ref int previousBlock, ref int cloneBlock, ref int leftToRoutine, ref byte* dataPoint)
        {
            // Saves bit 7 (128 or 0) before the shift brings the next bit into that position;
            // cloneBlock stays an int, so higher bits pile up but are never tested.
            previousBlock = (cloneBlock&128)       ;
             cloneBlock   =  cloneBlock << 1     ;
             leftToRoutine--                     ;
            // leftToRoutine must start between 1 and 8, otherwise the decrement skips zero and no
            // refill ever happens.
            if (leftToRoutine == 0)//八位用完后读取下一字节
            {
                // The refill advances the caller's pointer, so one byte is consumed for every
                // eight calls.
                cloneBlock = *(dataPoint++); 
                leftToRoutine = 8;
            }
        }
        internal unsafe static void NextBitByte(ref int previousBlock, ref byte cloneBlock, ref byte leftToRoutine, ref byte* dataPoint)
        {
            previousBlock = (cloneBlock& 128)       ;
            // Truncates to a byte after the shift, so only the eight live bits remain; otherwise
            // it steps exactly like NextBit.
            cloneBlock    =  (byte)(cloneBlock << 1);
            leftToRoutine--                         ;
            if (leftToRoutine == 0)//八位用完后读取下一字节
            {
                cloneBlock = *(dataPoint++);
                leftToRoutine = 8;
            }
        }
    }
}
