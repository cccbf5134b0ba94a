/*
 * Reads a pack in the V2 layout: a fixed-size ResponseInfoV2 struct at the start of the body, then
 * records stored as length-prefixed segments. The response info's FormatFlag holds the data format
 * in its low byte and the compression method in its high byte. Segment offsets are scanned once
 * and cached.
 */
using System;
using System.Collections.Generic;
using Weldalio.New.Internals;
using System.Runtime.InteropServices;

namespace Weldalio.Core.Protocols {
    class BinaryPackLayoutV2 : BinaryPackLayout {
        /// <summary>
        /// Null until DataSegmentOffsets is first read, then reused.
        /// </summary>
        List<int> _DataSegmentOffsets;

        internal BinaryPackLayoutV2(BinaryPack pack) : base(pack) { }

        internal int InstanceID {
            get {
                // Auth packs use a constant instance ID; normal packs take it from the response
                // info.
                if(this.PackType == PackType.Auth) return InstanceIDProvider.ConstantAuthPackInstanceID;
                else if(this.PackType == PackType.Normal) return ResponseInfo.InstanceID;
                else throw new Exception("Bad instance ID");
            }
        }

        internal DataFormatV2 DataFormat {
            get {
                // The low byte is kept: FormatFlag 0x0102 gives format 0x02.
                return (DataFormatV2)(this.ResponseInfo.FormatFlag & 0x00ff);
            }
        }

        internal CompressMethodV2 CompressionMethod {
            get {
                // The high byte is masked but not shifted: FormatFlag 0x0102 gives 0x0100.
                return (CompressMethodV2)(this.ResponseInfo.FormatFlag & 0xff00);
            }
        }

        internal int ResponseInfoStart {
            get {
                return this.FullPack.HeadLength;
            }
        }

        internal int ResponseInfoLength {
            get {
                // Marshaled size of the struct, which sets where the data starts.
                return Marshal.SizeOf(typeof(ResponseInfoV2));
            }
        }

        internal ResponseInfoV2 ResponseInfo {
            get {
                unsafe {
                    // Pins the array and copies a struct out of the bytes at BodyStartIndex, with
                    // no bounds check; the array must hold a full struct from there.
                    fixed(byte* p = this.FullPack.FullBytes) {
                        return *(ResponseInfoV2*)(p + this.FullPack.BodyStartIndex);
                    }
                }
            }
        }

        internal int DataStart {
            get {
                return (this.ResponseInfoStart + this.ResponseInfoLength);
            }
        }

        internal int DataLength {
            get {
                return this.ResponseInfo.TotalRecordsLength;
            }
        }

        internal List<int> DataSegmentOffsets {
            get {
                // Each segment is a native-endian 4-byte size followed by that many bytes, and the
                // start of each prefix is recorded. For example, size 10 at offset 40 records 40,
                // then moves to 54. The scan runs to the end of the array, not DataLength, and
                // stops at a short tail or a size that is negative or too large.
                if(this._DataSegmentOffsets == null) {
                    unsafe {
                        fixed(byte* f = FullPack.FullBytes) {
                            List<int> t = new List<int>();
                            int startIndex = this.DataStart;
                            int total = FullPack.FullBytes.Length;
                            while(startIndex >= 0 && startIndex < total) {
                                if(total - startIndex < sizeof(int)) break;
                                int* p = (int*)(f + startIndex);
                                int size = *p;
                                if(size < 0 || size > total - startIndex - sizeof(int)) break;
                                t.Add(startIndex);
                                startIndex += (size + sizeof(int));
                            }
                            this._DataSegmentOffsets = t;
                        }
                    }
                }
                return this._DataSegmentOffsets;
            }
        }
    }
}
