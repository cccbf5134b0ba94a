/*
 * Reads three layouts of a received BinaryPack, each beginning after FullPack.HeadLength.
 * UltiDataPackLayout walks a chain of UltiDataHead, UltiReplyData and data blocks. It caches the
 * heads and turns each block into a PackMessage through the ParseFiile overloads. OffsetPackLayout
 * reads a RecordHeader followed by length-prefixed blocks. KeyValuePackLayout reads a
 * newline-separated key-value text followed by length-prefixed blocks. For auth packs, each
 * layout's GetInstanceId returns a fixed id. For normal packs it derives the id from that layout's
 * own header data, and for any other pack type it throws.
 */
using App.Parsing;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Core.Protocols;
using InstanceIDProvider = Weldalio.New.Internals.InstanceIDProvider;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PackLayouts
{

    #region BinaryPack
    /// <summary>
    /// 预定包，现在就不直接读取二进制包的数据了，而是把需要的数据转变为UltiDataHead再读取。
    /// </summary>
    internal partial class UltiDataPackLayout : BinaryPackLayout
    {
        #region properties
        /// <summary>
        /// Cache of the heads found by GetOriginDataHeads. It is filled on first use and nothing in
        /// this class clears it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<UltiDataHead> _dataHead = new List<UltiDataHead>();

        private Dictionary<string, object> _option = new Dictionary<string, object>();
        #endregion

        #region construction
        internal UltiDataPackLayout(BinaryPack pack) : base(pack)
        {
        }
        #endregion

        /// <summary>
        /// For a normal pack the id is the lId of the last valid head, cast through uint to int. A
        /// pack with no valid heads gives 0.
        /// </summary>
        internal int GetInstanceId()
        {
            if (this.PackType == PackType.Auth)
            {
                return InstanceIDProvider.ConstantAuthPackInstanceID;
            }
            else if (this.PackType == PackType.Normal)
            {
                var val = this.GetOriginDataHeads().Count > 0
                   ? (uint)this.GetOriginDataHeads().LastOrDefault().lId
                   : 0;
                return (int)val;
            }
            else
            {
                throw new Exception("包类型错误！");
            }
        }

        /// <summary>
        /// 获取第一个数据头。
        /// </summary>
        /// <returns></returns>
        internal UltiDataHead FirstHead()
        {
            // The list holds structs, so an empty list gives default(UltiDataHead) rather than
            // null.
            return GetOriginDataHeads().FirstOrDefault();
        }

        /// <summary>
        /// 因为我的二进制的结构变啦，数据部分之前是可以任意多的字节的，现在变为数据部分之前是有前缀和数据长度的。
        /// 所以需要拆包啦
        /// </summary>
        /// <returns></returns>
        private unsafe List<UltiDataHead> GetOriginDataHeads()
        {
            // Parsing runs only while the cache is empty, so a pack whose body holds no valid head
            // is scanned again on every call.
            if (this._dataHead == null || this._dataHead.Count==0)
            {
                fixed (byte* pBuffer = FullPack.FullBytes)
                {
                    // index is the absolute position of the next head in FullBytes.
                    // remainBufferLength counts the bytes from there to the end of the buffer.
                    int index = GetBodyOffset();

                    int remainBufferLength = FullPack.FullBytes.Length - index;

                    // A head is read only while more than sizeof(UltiDataHead) bytes remain. A
                    // shorter trailing fragment ends the walk without logging.
                    while (index + sizeof(UltiDataHead) < FullPack.FullBytes.Length)
                    {
                        UltiDataHead* pHead = (UltiDataHead*)(pBuffer + index);
                        
                        // The walk stops at the first block that has the wrong type, a negative
                        // head length, or a head plus UltiReplyData that would not fit in the
                        // remaining bytes. Heads collected before that block are kept.
                        if (HdV1Const.UT_DATA(pHead->nType) != 5632 || pHead->nHeadLength < 0 || remainBufferLength - sizeof(UltiReplyData) < pHead->nHeadLength)
                        {
                            Logger.Error(string.Format("when parsing binpack, pHead->nType = {0}, remainBufferLength = {1}, pHead->nHeadLength = {2}.", HdV1Const.UT_DATA(pHead->nType), remainBufferLength, pHead->nHeadLength), true);
                            break;
                        }
                        // The head is copied by value, so the cache does not point into the pinned
                        // buffer once the fixed block ends.
                        this._dataHead.Add(*pHead);

                        //继续索引
                        int sizeXLength = sizeof(UltiReplyData) + pHead->nHeadLength;
                        // The reply record sits directly after the head's nHeadLength bytes. One
                        // whole block therefore spans nHeadLength + sizeof(UltiReplyData) +
                        // lDataLength bytes.
                        UltiReplyData* pReply=(UltiReplyData*)((byte*)pHead+pHead->nHeadLength);
                        int sizeXDataLength = sizeXLength + pReply->lDataLength;
                        // lDataLength must fit in what remains after the head and the reply. For
                        // example, with 80 bytes remaining and 24 taken by head and reply, up to
                        // 56 data bytes are accepted.
                        if (pReply->lDataLength < 0 || pReply->lDataLength > remainBufferLength - sizeXLength)
                        {
                            Logger.Error("when parsing binpack, sizeXLength > remainBufferLength.", true);
                            break;
                        }
                        remainBufferLength -= sizeXDataLength;
                        // Example: at index 20 with 80 bytes left, a 24-byte head plus reply and
                        // 30 data bytes move index to 74 and leave 26 bytes.
                        index += sizeXDataLength;
                    }
                }
            }

            return this._dataHead;
        }

        internal Dictionary<string,object> GetProperties()
        {
            if (FullPack.FullBytes == null)
                return new Dictionary<string, object>();

            object FuncName;

            if (this._option.TryGetValue(StringTable.GetString593(), out FuncName))
            {
                return _option;
            }

            return _option;
        }
        /// <summary>
        /// 数据起始位置
        /// </summary>
        /// <returns></returns>
        internal int GetBodyOffset()
        {
            return this.GetHeadLength();
        }
        /// <summary>
        /// 获取包头长度即从[0]开始计算到body开始的所有长度
        /// </summary>
        /// <returns></returns>
        internal int GetHeadLength()
        {
            return FullPack.HeadLength;
        }

        /// <summary>
        /// 包内数据的长度
        /// </summary>
        /// <returns></returns>
        internal int GetBodyLength()
        {
            return FullPack.FullBytes.Length - this.GetBodyOffset();
        }


        /// <summary>
        /// Parses a block that begins with HdV1FileFlag. The flag must be valid or report only a
        /// version mismatch, and both lengths and their sum must be non-negative.
        /// </summary>
        private unsafe bool ParseFiile(byte* pBytes, int nLength, uint lOptions, ref PackMessage retFile)
        {
            // The input must be strictly longer than the flag, so a buffer holding only the flag
            // is rejected.
            if (pBytes == null || nLength <= sizeof(HdV1FileFlag))
            {
                Logger.Error(string.Format("PackagePrint::ParseFiile,nLength = {0}", nLength), true);
                return false;
            }
            var flag = (HdV1FileFlag*)pBytes;
            var flagResut = flag->IsFlagValid(nLength);
            // ErrorVer is accepted alongside Normal, so a block whose only problem is a version
            // mismatch still goes on to be parsed.
            if (flagResut!= HdV1FileFlag.FileValidFlag.Normal && flagResut!= HdV1FileFlag.FileValidFlag.ErrorVer)
            {
                Logger.Error("PackagePrint::ParseFiile,flag[0] = " + flag->Version, true);
                return false;
            }
            // If both lengths are non-negative but their sum is negative, the int addition
            // overflowed, and that case is rejected here.
            if (flag->FileLength < 0 || flag->RecordLength < 0 || flag->FileLength + flag->RecordLength < 0)
            {
                Logger.Error(string.Format("PackagePrint::ParseFiile,FileLength = {0}, RecordLength = {1}", flag->FileLength, flag->RecordLength), true);
                return false;
            }
            int allLen = flag->FileLength + flag->RecordLength;
            // Payload gets FileLength + RecordLength bytes, but only min(allLen, nLength) are
            // copied. Example: lengths 100 and 20 with nLength 90 give a 120-byte payload with 90
            // bytes copied and the last 30 left zero.
            retFile.Payload = new byte[allLen];
            fixed (byte* p = retFile.Payload) {
                System.Buffer.MemoryCopy(pBytes, p, allLen, Math.Min(allLen, nLength));
                // The copy, its full length, the flag result and the options are passed on to the
                // next parsing stage, whose result is returned. Payload keeps the copy whatever
                // that result is.
                return ParseFiile(p, allLen, flagResut, (int)lOptions);
            }
            
        }

        /// <summary>
        /// 解析UT_DATA数据头内的格式化数据
        /// </summary>
        /// <param name="pHead"></param>
        /// <param name="pBytes"></param>
        /// <param name="nLength"></param>
        /// <param name="nTextLength"></param>
        /// <param name="retFile"></param>
        /// <returns></returns>
        private unsafe bool ParseFiile(UltiDataHead* pHead, byte* pBytes, int nLength, int nTextLength, out PackMessage retFile)
        {
            // retFile is always a new message, even when the arguments are rejected and false is
            // returned.
            retFile = new PackMessage();
            if (pHead == null || pBytes == null || nLength <= 0 || nTextLength < 0 || nTextLength > nLength)
            {
                return false;
            }
            retFile.Head = *pHead;
            // The first nTextLength bytes are decoded as ASCII text. The bytes after them are the
            // data handled by subtype.
            if (nTextLength > 0 && nTextLength <= nLength)
            {
                retFile.Text = Encoding.ASCII.GetString(pBytes, nTextLength);
            }
            byte* pNextFile = pBytes + nTextLength;
            int nNextFileLength = nLength - nTextLength;

            bool bFlag = false;
            uint option = pHead->lOptions;
            // Only subtype 1 is consumed here: its remaining bytes become the payload unchanged
            // and the result is success. Subtypes 3, 7, 9 and any other value leave the bytes for
            // the file-block parser below.
            switch (pHead->nSubType)
            {
                case 1:  // 通用数据
                    retFile.Payload = new byte[nNextFileLength];
                    fixed (byte* pfile = retFile.Payload)
                    {
                        System.Buffer.MemoryCopy(pNextFile, pfile, nNextFileLength, nNextFileLength);
                    }
                    bFlag = true;
                    nNextFileLength = 0;
                    break;
                case 7:
                    break;
                case 9:
                    break;
                case 3:
                    break;
            }
            // When bytes remain, the file-block parser decides the result. Otherwise the result is
            // true only for subtype 1, so any other subtype with no data after its text returns
            // false.
            if (nNextFileLength > 0)
                return ParseFiile(pNextFile, nNextFileLength, option, ref retFile);

            return bFlag;
        }

        /// <summary>
        /// 删除所有的附加文件信息,直接返回出去
        /// </summary>
        /// <returns></returns>
        internal unsafe List<PackMessage> ParseMessages()
        {
            var listRet = new List<PackMessage>();
            if (FullPack.FullBytes.Length == 0)
            {
                Logger.Info("FullBytes.Length == 0 ", true);
                return listRet;
            }
            else
            {
                fixed (byte* pBuffer = FullPack.FullBytes)
                {
                    // This walk applies the same bounds checks as GetOriginDataHeads but neither
                    // reads nor fills the head cache, and it decodes each block into a
                    // PackMessage.
                    int index = GetBodyOffset();
                    int allLength = FullPack.FullBytes.Length;
                    int remainBufferLength = FullPack.FullBytes.Length - GetBodyOffset();
                    while (index + sizeof(UltiDataHead) < allLength)
                    {
                        var pHead = (UltiDataHead*)(pBuffer + index);

                        if (HdV1Const.UT_DATA(pHead->nType) != 5632 || pHead->nHeadLength < 0 || remainBufferLength - sizeof(UltiReplyData) < pHead->nHeadLength)
                        {
                            Logger.Error(string.Format("when parsing binpack, pHead->nType = {0}, remainBufferLength = {1}, pHead->nHeadLength = {2}.", HdV1Const.UT_DATA(pHead->nType), remainBufferLength, pHead->nHeadLength), true);
                            break;
                        }
                        //继续索引
                        int sizeXLength = sizeof(UltiReplyData) + pHead->nHeadLength;
                        UltiReplyData* pReply = (UltiReplyData*)((byte*)pHead + pHead->nHeadLength);
                        int sizeXDataLength = sizeXLength + pReply->lDataLength;
                        // Any block that passes this check lies fully inside the buffer, so the
                        // data pointer and length handed on below stay within FullBytes.
                        if (pReply->lDataLength < 0 || pReply->lDataLength > remainBufferLength - sizeXLength)
                        {
                            Logger.Error(string.Format("when parsing binpack, sizeXLength({0}) > remainBufferLength({1}).", sizeXDataLength, remainBufferLength), true);
                            break;
                        }
                        remainBufferLength -= sizeXDataLength;

                        // Data begins right after the UltiReplyData record, and its first
                        // lTextLength bytes are the text part.
                        var data = (byte*)(pReply + 1);
                        // A block that fails to parse is left out of the result, and the walk
                        // still goes on, because its lengths were already checked.
                        if (ParseFiile(pHead, data, pReply->lDataLength, pReply->lTextLength, out var file))
                        {
                            listRet.Add(file);
                        }
                        else if (pReply->DataLen > 0)
                        {
                            //当二进制包符合规则时，此处不可能触发。
                            Logger.Error(string.Format("when parsing binpack, data Length = {0}， TextLength = {1}", pReply->lDataLength, pReply->lTextLength), true);
                        }
                        // index advances by the same amount remainBufferLength was reduced by,
                        // which keeps the two in step.
                        index += sizeXDataLength;
                    }
                    return listRet;
                }
            }


        }
    }
    #endregion

    #region BinaryPack2
    /// <summary>
    /// 预定包，现在就不直接读取二进制包的数据了，而是把需要的数据转变为UltiDataHead再读取。
    /// </summary>
    internal class OffsetPackLayout:BinaryPackLayout
    {
        #region properties
        /// <summary>
        /// Cached block start positions from GetOffsets. It stays null until a scan finishes
        /// without an exception.
        /// </summary>
        private List<int> _dataBufferIndexes = null;
        #endregion

        #region construction

        internal OffsetPackLayout(BinaryPack pack):base(pack)
        {
        }
        #endregion

        internal int GetInstanceId()
        {
            if (this.PackType == PackType.Auth)
            {
                return InstanceIDProvider.ConstantAuthPackInstanceID;
            }
            else if (this.PackType == PackType.Normal)
            {
                // For a normal pack the instance id is the Offset field of the RecordHeader.
                var res=this.GetHeader();
                return res.Offset;
            }
            else
            {
                throw new Exception("包类型错误！");
            }
        }


        /// <summary>
        /// Kind is the low byte of RecordChecksum. Sub-kind is the second byte masked in place, not
        /// shifted: a checksum of 0x0305 gives kind 0x05 and sub-kind 0x0300.
        /// </summary>
        internal ChannelKind GetPackKind() => (ChannelKind)(GetHeader().RecordChecksum & 0xff);
        internal TransferMode GetSubKind() => (TransferMode)(GetHeader().RecordChecksum & 0xff00);

        /// <summary>
        /// 获取包头长度
        /// </summary>
        /// <returns></returns>
        internal int GetHeadLength()
        {
            return FullPack.HeadLength;
        }

        /// <summary>
        /// 获取BinaryPackV2结构体的长度
        /// </summary>
        /// <returns></returns>
        internal int GetHeaderStructSize()
        {
            // Marshal.SizeOf gives the marshalled size of RecordHeader, which GetBodyStart adds to
            // the head length.
            return System.Runtime.InteropServices.Marshal.SizeOf(typeof(RecordHeader));
        }

        /// <summary>
        /// 获取BinaryPackV2头部，转换为结构体
        /// </summary>
        /// <returns></returns>
        internal unsafe RecordHeader GetHeader()
        {
            // The header at BodyStartIndex is copied out of the buffer on every call, so each
            // accessor built on GetHeader reads the buffer again.
            fixed (byte* pBuffer = FullPack.FullBytes)
            {
                return *(RecordHeader*)(pBuffer + FullPack.BodyStartIndex);
            }
        }

        /// <summary>
        /// 获取数据Buffer的起始位置
        /// </summary>
        internal int GetBodyStart()
        {
            return GetHeadLength() + GetHeaderStructSize();
        }

        /// <summary>
        /// 获取数据Buffer的长度
        /// </summary>
        internal int GetDataLength()
        {
            return GetHeader().Timestamp;
        }

        /// <summary>
        /// 获取各数据块的起始位置。
        /// </summary>
        internal unsafe List<int> GetOffsets()
        {
            // Each block is a 4-byte length followed by that many bytes, starting right after the
            // RecordHeader. For a body start of 40 and a length of 10, position 40 is recorded and
            // the next block is read at 54.
            if (_dataBufferIndexes == null)
            {
                try
                {
                    fixed (byte* pBuffer = FullPack.FullBytes)
                    {
                        List<int> list = new List<int>();
                        int index = GetBodyStart();

                        // A length prefix is read only when at least one byte would follow it.
                        while (index + sizeof(int) < FullPack.FullBytes.Length)
                        {
                            int* pLength = (int*)(pBuffer + index);
                            int length = *pLength;

                            // A zero or negative length ends the list.
                            if (length <= 0)
                            {
                                break;
                            }

                            // The position is recorded before the bounds check, so a block whose
                            // length runs past the buffer is still listed, as the last entry.
                            list.Add(index);
                            if (length > FullPack.FullBytes.Length - index - sizeof(int))
                            {
                                break;
                            }
                            index = index + sizeof(int) + length;

                            // Scanning also stops once the block count equals the header's Status.
                            // A Status of zero or below never matches, so only a bad length or the
                            // end of the buffer ends that scan.
                            if (list.Count == this.GetHeader().Status)
                            {
                                break;
                            }
                        }
                        _dataBufferIndexes = list;
                    }

                }
                catch (Exception ex)
                {
                    // After an exception the cache stays null, so null is returned and the next
                    // call scans again.
                    Logger.Error(ex.Message, true);
                }
            }
            return _dataBufferIndexes;
        }
    }
    #endregion

    #region BinaryPack3
    /// <summary>
    /// 预定包，现在就不直接读取二进制包的数据了，而是把需要的数据转变为UltiDataHead再读取。
    /// </summary>
    internal class KeyValuePackLayout : BinaryPackLayout
    {
        #region construction

        internal KeyValuePackLayout(BinaryPack pack) : base(pack)
        {
        }
        #endregion

        internal int GetInstanceId()
        {
            if (this.PackType == PackType.Auth)
            {
                return InstanceIDProvider.ConstantAuthPackInstanceID;
            }
            else if (this.PackType == PackType.Normal)
            {
                // For a normal pack the id comes from the parsed key-value text. A missing key
                // throws KeyNotFoundException, and a non-numeric value throws FormatException.
                return Convert.ToInt32(this.ParseKeyValues()[StringTable.GetString593()]);
            }
            else
            {
                throw new Exception("包类型错误！");
            }
        }

        
        /// <summary>
        /// 获取包头长度
        /// </summary>
        /// <returns></returns>
        internal int GetHeadLength()
        {
            return FullPack.HeadLength;
        }

        /// <summary>
        /// 获取paramsbuff长度
        /// </summary>
        /// <returns></returns>
        internal int GetTextLength()
        {
            // The text section starts right after the pack head, and
            // WeldalioHelper.GetStringLength measures it from that offset.
            int iplength = WeldalioHelper.GetStringLength(FullPack.FullBytes, this.GetHeadLength());
            return iplength;
        }

        internal DepthLevel GetLanguage()
        {
            // The first matching check decides: the expected value under the first key gives
            // LevelDeep, otherwise the expected value under the second key gives LevelNormal, and
            // anything else gives LevelNone. Each lookup parses the text again.
            if (this.ParseKeyValues().ContainsKey(StringTable.CachedString1195()))
            {
                string strRet = this.ParseKeyValues()[StringTable.CachedString1195()];
                if (strRet == StringTable.CachedString1196())
                    return DepthLevel.LevelDeep;
            }
            if(this.ParseKeyValues().ContainsKey(StringTable.CachedString1197()))
            {
                string str = this.ParseKeyValues()[StringTable.CachedString1197()];
                if (str == StringTable.CachedString1198())
                    return DepthLevel.LevelNormal;
            }
            return DepthLevel.LevelNone;
        }

        /// <summary>
        /// 获取参数集
        /// </summary>
        /// <returns></returns>
        internal Dictionary<string,string> ParseKeyValues()
        {
            // A missing buffer or zero-length text gives an empty dictionary rather than null.
            if (FullPack.FullBytes == null || GetTextLength() == 0)
                return new Dictionary<string, string>();

            string strRet = Encoding.ASCII.GetString(FullPack.FullBytes, FullPack.HeadLength, GetTextLength());

            // The text is decoded as ASCII from HeadLength, and its pairs are separated by
            // newlines.
            var dic = WeldalioHelper.ParseKeyValueString(strRet, true, new char[] { '\n' });
            return dic;
        }

        /// <summary>
        /// 获取请求标识
        /// </summary>
        /// <returns></returns>
        internal string GetRequestTag()
        {
            // Throws KeyNotFoundException when the pack text has no such key.
            return this.ParseKeyValues()[StringTable.GetString565()];
        }

        
        internal RequestKind GetMarket()
        {
            if(this.ParseKeyValues().TryGetValue(StringTable.CachedString1080(), out string strClassValue))
            {
                RequestKind requestKind = RequestKind.Any;
                // On a miss, TryGetValue assigns default(RequestKind) to requestKind. An
                // unrecognised class value therefore yields the enum's default, not necessarily
                // the Any set above.
                CodeNameExtensions.CodeMap.TryGetValue(strClassValue, out requestKind);
                return requestKind;
            }
            else
            {
                return RequestKind.Any;
            }
            
        }
        /// <summary>
        /// 获取数据起始位置
        /// </summary>
        /// <returns></returns>
        internal int GetBodyStart()
        {
            // The body starts one byte past the end of the text. For example, a 16-byte head and
            // 30 text bytes put the body at 47.
            return this.GetHeadLength() + this.GetTextLength() + 1;
        }

        internal int GetBodyLength()
        {
            return FullPack.FullBytes.Length - this.GetBodyStart();
        }

        /// <summary>
        /// Same length-prefixed walk as OffsetPackLayout.GetOffsets, but it starts after the text,
        /// has no block-count limit, caches nothing and does not catch exceptions.
        /// </summary>
        internal unsafe List<int> GetOffsets()
        {
            fixed (byte* pBuffer = FullPack.FullBytes)
            {
                List<int> list = new List<int>();
                int index = this.GetBodyStart();

                while (index + sizeof(int) < FullPack.FullBytes.Length)
                {
                    int* pLength = (int*)(pBuffer + index);
                    int length = *pLength;

                    if (length <= 0)
                    {
                        break;
                    }

                    list.Add(index);
                    if (length > FullPack.FullBytes.Length - index - sizeof(int))
                    {
                        break;
                    }
                    index = index + sizeof(int) + length;
                }
                return list;
            }
        }
    }
    #endregion

}
