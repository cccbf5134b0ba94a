/*
 * Routes a compression request to the Zlib or Snappy handler by CompressType and passes the same
 * parameter on, so the handler reads Action and Flow itself.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using Weldalio.Core.Interfaces;

    internal class CompressionsAbility : ICompressor
    {
        private readonly Dictionary<CompressType, ICompressor> _compressors = new Dictionary<CompressType, ICompressor>
        {
            { CompressType.Zlib, new ApplicationZlibAbility() },
            { CompressType.Snappy, new ApplicationSnappyAbility() },
        };

        public byte[] Run(CompressParam param)
        {
            if (_compressors.TryGetValue(param.CompressType, out ICompressor story))
            {
                return story.Run(param);
            }

            // A type not registered above throws rather than returning a default.
            throw new ArgumentOutOfRangeException(param.CompressType.ToString());
        }
    }
}
