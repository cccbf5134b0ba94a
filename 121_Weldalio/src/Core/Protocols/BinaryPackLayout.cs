/*
 * Wraps a received BinaryPack and exposes it uncompressed: the last header byte says whether the
 * body is compressed, and if so the constructor builds a decompressed copy once, which FullPack
 * then returns in place of the original.
 */
using System;
using Weldalio.Core.Data;
namespace Weldalio.Core.Protocols
{
    public class BinaryPackLayout
    {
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
                // Reads the first body byte of the original pack even when it is compressed; the
                // value 65 marks an auth pack.
                if (_OriginalPack.FullBytes[_OriginalPack.BodyStartIndex] == 65)
                {
                    return PackType.Auth;
                }
                else
                {
                    return PackType.Normal;
                }
            }
        }

        public bool IsOriginalPackCompressed
        {
            get
            {
                // Flag 9 means plain and 10 compressed; any other value throws, so constructing
                // the layout or reading FullPack fails too.
                var cf = _OriginalPack.FullBytes[_OriginalPack.HeadLength - 1];
                switch (cf)
                {
                    case 9:
                        {
                            return false;
                        }
                    case 10:
                        {
                            return true;
                        }
                }
                throw new Exception("bad compression flag.");
            }
        }

        public BinaryPack _OriginalPack { get; set; }

        public BinaryPack _DecompressedPack { get; set; }

        public BinaryPackLayout(BinaryPack originalPack)
        {
            _OriginalPack = originalPack;
            if (IsOriginalPackCompressed && _DecompressedPack == null)
            {
                _DecompressedPack = DecompressToFullPack();
            }
        }

        /// <summary>
        /// Hands the whole original byte array, header included, to PackUnzipper and places the
        /// result as the body of a new pack.
        /// </summary>
        public BinaryPack DecompressToFullPack()
        {
            var pack = new BinaryPack();
            var decompressed_bytes = PackUnzipper.DecompressGarvitiaResponseBytes(_OriginalPack.FullBytes);
            pack.FillBody(decompressed_bytes);

            return pack;
        }
    }
}
