/*
 * Builds 32-character lowercase hex trace IDs from 12 random bytes followed by a 4-byte counter
 * that increases within the process.
 */
using System;
using System.Threading;

namespace TalreVel
{
    /// <summary>
    /// 生成 32 位小写十六进制链路 ID：前 12 字节随机，后 4 字节为进程内自增计数。
    /// </summary>
    internal static class TraceIdGenerator
    {
        private static int _counter;

        public static string Generate()
        {
            var bytes = new byte[16];
            // Random is not thread-safe, so the shared instance is locked.
            lock (_rng)
            {
                _rng.NextBytes(bytes);
            }

            // The counter is written big-endian, so count 1 ends the ID with 00000001.
            uint count = (uint)Interlocked.Increment(ref _counter);
            bytes[12] = (byte)(count >> 24);
            bytes[13] = (byte)(count >> 16);
            bytes[14] = (byte)(count >> 8);
            bytes[15] = (byte)count;

            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        private static readonly Random _rng = new Random();
    }
}
