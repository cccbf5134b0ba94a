/*
 * Picks a compressor by the requested CompressType and forwards the whole parameter object to it.
 * Zlib and Snappy are the only registered types.
 */
using Weldalio.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace Product.Voyager
{
    /// <summary>
    /// 按压缩类型分发处理
    /// </summary>
    internal class CompressionsAbility : ICompressor
    {
        private readonly Dictionary<CompressType, ICompressor> _compressors = new Dictionary<CompressType, ICompressor>()
        {
            {CompressType.Zlib, new ApplicationZlibAbility() },
            {CompressType.Snappy, new ApplicationSnappyAbility() },
        };

        public byte[] Run(CompressParam param)
        {
            if (_compressors.TryGetValue(param.CompressType, out var compoessor))
            {
                return compoessor.Run(param);
            }

            // An unregistered type is rejected, with the type name as the exception's parameter
            // name, instead of returning null.
            throw new ArgumentOutOfRangeException(param.CompressType.ToString());
        }
    }
}
