/*
 * Reads a pack in the V3 layout: after the head comes ASCII response info text split on newlines
 * into key/value pairs, then one extra byte, then length-prefixed data segments running to the end
 * of the array. The instance ID, method, data format and compression come from keys in that text.
 * Nothing is cached: each property reparses the text, and the segment list is rebuilt on each
 * access.
 */
using System;
using System.Collections.Generic;
using Weldalio.New.Internals;
using System.Text;

namespace Weldalio.Core.Protocols {
    class BinaryPackLayoutV3 : BinaryPackLayout {
        internal BinaryPackLayoutV3(BinaryPack binary_pack) : base(binary_pack) { }
        internal int InstanceID {
            get {
                if(this.PackType == PackType.Auth) return InstanceIDProvider.ConstantAuthPackInstanceID;
                else if(this.PackType == PackType.Normal) return Convert.ToInt32(this.ResponseInfo["instid"]);
                throw new Exception("Bad Instance ID");
            }
        }
        internal int ResponseInfoStart {
            get {
                return this.FullPack.HeadLength;
            }
        }
        internal int ResponseInfoLength {
            get {
                return WeldalioHelper.GetStringLength(this.FullPack.FullBytes, ResponseInfoStart);
            }
        }
        internal CompressMethodV3 CompressionMethod {
            get {
                // Zlib only when the value is exactly "zlib"; any other value, or no key, gives
                // None.
                if(this.ResponseInfo.ContainsKey("zip") && this.ResponseInfo["zip"] == "zlib") return CompressMethodV3.Zlib;
                else return CompressMethodV3.None;
            }
        }
        internal Dictionary<string, string> ResponseInfo {
            get {
                // Parsed again on every call, so CompressionMethod, which reads it twice, parses
                // twice.
                return WeldalioHelper.ParseKeyValueString(Encoding.ASCII.GetString(FullPack.FullBytes, FullPack.HeadLength, this.ResponseInfoLength), true, new char[] { '\n' });
            }
        }
        internal string Method {
            get {
                // Throws if the text has no "method" key.
                return this.ResponseInfo["method"];
            }
        }
        internal DataFormatV3 Format {
            get {
                if(this.ResponseInfo.TryGetValue("rettype", out string ft)) {
                    DataFormatV3 format = DataFormatV3.HqFile;
                    // On an unknown rettype, TryGetValue overwrites format with
                    // default(DataFormatV3), so the HqFile value set just above is replaced; an
                    // empty string maps to String.
                    DataFormatExtension.Formats.TryGetValue(ft, out format);
                    return format;
                } else return DataFormatV3.HqFile;
            }
        }
        internal int DataStart {
            get {
                // The +1 skips one byte after the info text: head 16 and info length 30 give data
                // at 47.
                return (this.ResponseInfoStart + this.ResponseInfoLength + 1);
            }
        }
        internal int DataLength {
            get {
                return (this.FullPack.FullBytes.Length - this.DataStart);
            }
        }
        internal List<int> DataSegOffsets {
            get {
                // Same segment scan as the V2 layout, but a new list is built on each read.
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
                        return t;
                    }
                }
            }
        }
    }
}
