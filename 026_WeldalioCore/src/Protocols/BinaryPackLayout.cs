/*
 * Wraps a received pack and exposes the pack the layouts read from. The last head byte says
 * whether the body is compressed; if it is, the constructor decompresses once and FullPack returns
 * that copy, otherwise the original. The pack type comes from the original's first body byte. The
 * V2 and V3 layouts build on FullPack.
 */
using System;

namespace Weldalio.Core.Protocols {
    class BinaryPackLayout {
        internal BinaryPackLayout(BinaryPack originalPack) {
            _OriginalPack = originalPack;
            // Decompression happens once here, so FullPack does no work later; a flag other than
            // 0x0a or 0x09 throws at this point.
            if(IsOriginalPackCompressed && _DecompressedPack == null) {
                _DecompressedPack = DecompressToFullPack();
            }
        }
        internal BinaryPack FullPack {
            get {
                if(IsOriginalPackCompressed) {
                    return _DecompressedPack;
                } else {
                    return _OriginalPack;
                }
            }
        }
        internal PackType PackType {
            get {
                // Always read from the original pack, even when the body is compressed.
                byte flag = _OriginalPack.FullBytes[_OriginalPack.BodyStartIndex];
                //0x41 meas Authorize
                if(flag == 0x41) return PackType.Auth;
                else return PackType.Normal;
            }
        }
        internal bool IsOriginalPackCompressed {
            get {
                byte flag = _OriginalPack.FullBytes[_OriginalPack.HeadLength - 1];
                if(flag == 0x0a) return true;
                else if(flag == 0x09) return false;
                else throw new Exception("bad compression flag.");
            }
        }
        internal BinaryPack _OriginalPack {
            get;
            set;
        }
        internal BinaryPack _DecompressedPack {
            get;
            set;
        }
        /// <summary>
        /// The result carries only the inflated body, filled through FillBody.
        /// </summary>
        internal BinaryPack DecompressToFullPack() {
            var decompressedBytes = PackUnzipper.DecompressGarvitiaResponseBytes(_OriginalPack.FullBytes);
            var newBody = new BinaryPack();
            newBody.FillBody(decompressedBytes);
            return newBody;
        }
    }
}
