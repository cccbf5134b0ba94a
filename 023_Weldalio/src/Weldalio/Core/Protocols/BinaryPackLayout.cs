/*
 * Wraps a received BinaryPack and exposes its uncompressed form, deciding compression from the
 * last header byte. The constructor stores the pack and, when that byte marks compression,
 * decompresses at once through CompressionUtil, so FullPack can return the stored result without
 * further work.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Ability;
using System;
using System.Diagnostics;
using App.Parsing;
using App.Text;

using CA = Weldalio.Core.Interfaces.CompressAction;
using CT = Weldalio.Core.Interfaces.CompressType;
using CP = Weldalio.Core.Interfaces.CompressParam;
using CF = Weldalio.Core.Interfaces.CompressFlow;

namespace Weldalio.Core.Protocols
{
    public class BinaryPackLayout
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BinaryPack originalPack;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BinaryPack decompressedPack;

        /// <param name="originalPack"></param>
        public BinaryPackLayout(BinaryPack originalPack)
        {
            _OriginalPack = originalPack;
            // Evaluating the flag here also validates the header byte: an unknown value throws
            // before the layout exists.
            if (IsOriginalPackCompressed)
            {
                if (_DecompressedPack is null)
                {
                    _DecompressedPack = DecompressToFullPack();
                }
            }
        }

        /// <summary>
        /// 原始消息对应的解压包
        /// </summary>
        public BinaryPack FullPack
        {
            get
            {
                if (IsOriginalPackCompressed)
                {
                    return _DecompressedPack;
                }
                else
                {
                    return _OriginalPack;
                }
            }
        }

        public PackType PackType
        {
            get
            {
                // Reads the first body byte of the original pack, not the decompressed one; 0x41
                // means Auth, anything else Normal.
                if (_OriginalPack.FullBytes[_OriginalPack.BodyStartIndex] == 0x41)
                {
                    return PackType.Auth;
                }
                return PackType.Normal;
            }
        }

        /// <summary>
        /// 确定原始消息是否已压缩
        /// </summary>
        public bool IsOriginalPackCompressed
        {
            get
            {
                // Re-read on every access, so each FullPack call re-validates this byte.
                byte HashByte = _OriginalPack.FullBytes[_OriginalPack.HeadLength - 1];
                //0x0A要比0x09多打一个0x01标志位
                switch (HashByte)
                {
                    case 0x09:
                        return false;

                    case 0x0A:
                        return true;

                    default:
                        // Any value other than 0x09 or 0x0A is rejected.
                        throw new Exception(StringTable.GetString568());
                }
            }
        }

        /// <summary>
        /// Setting this after construction does not recompute _DecompressedPack.
        /// </summary>
        public BinaryPack _OriginalPack
        {
            get => originalPack;
            set => originalPack = value;
        }

        public BinaryPack _DecompressedPack
        {
            get => decompressedPack;
            set => decompressedPack = value;
        }

        /// <summary>
        /// 解压包
        /// </summary>
        /// <returns></returns>
        public BinaryPack DecompressToFullPack()
        {
            var DecompressedPack = new BinaryPack();
            // The whole original byte array, header included, goes to the Snappy decompressor, and
            // its output becomes the body of a fresh pack.
            var data = CompressionUtil.DecompressBytes(_OriginalPack.FullBytes);
            DecompressedPack.FillBody(data);
            return DecompressedPack;
        }
    }
}
