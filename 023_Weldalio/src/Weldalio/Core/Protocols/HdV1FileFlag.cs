/*
 * Maps the packed fixed header at the start of an HdV1 data block and decodes its bit-packed
 * counts and sizes. HeadSize is split across three fields, one of which it shares with FieldCount.
 * RecordCount is a 3-byte little-endian value. StructHeadSize gives the smallest valid head: the
 * flag, one descriptor per field and, when options bit 0 is set, a 2-byte extension per field.
 * IsFlagValid and ProtocolReader check the declared head against it. GetDataType builds a
 * per-field type code from the descriptors and those extensions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using App.Text;
using DataProtocolHandlers;

namespace Weldalio.Core.Protocols
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe partial struct HdV1FileFlag
    {
        /// <summary>
        /// Three bytes of storage; RecordCount reads and writes them through a pointer to the first
        /// byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 3)]
        public struct RecordSumField
        {
            public byte FixedElementField;
        }

        /// <summary>
        /// Five ASCII bytes that Version, IsVersion and LookupFormat read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 5)]
        public struct VersionField
        {
            public byte FixedElementField;
        }

        /// <summary>
        /// Returned by IsFlagValid; Normal has the same value as Valid.
        /// </summary>
        public enum FileValidFlag
        {
            /// <summary>
            /// 文件合法
            /// </summary>
            Valid = 0,

            /// <summary>
            /// The name UltiDataPackLayout reads the valid state under.
            /// </summary>
            Normal = Valid,

            /// <summary>
            /// 文件版本错误
            /// </summary>
            ErrorVer = -1,

            /// <summary>
            /// 文件数据错误
            /// </summary>
            ErrorData = -2
        }

        public VersionField m_szFlag;

        /// <summary>
        /// Holds HeadSize from bit 18 upward.
        /// </summary>
        public byte m_cHighHeadSize;

        public RecordSumField m_lRecordSum;

        /// <summary>
        /// Bit 0 means a short per field follows the descriptors and extends each field's type
        /// code.
        /// </summary>
        public byte m_cOptions;

        public ushort m_nHxHeadSize;

        public ushort m_nHxRecordLen;

        /// <summary>
        /// The low 14 bits hold FieldCount; the top 2 bits hold bits 16 and 17 of HeadSize.
        /// </summary>
        public ushort m_nHxField;

        /// <summary>
        /// The setter stores the low 16 bits in m_nHxHeadSize, the next 2 bits in the top of
        /// m_nHxField, and the rest in m_cHighHeadSize, so at most 26 bits are kept. For 0x31234,
        /// m_nHxHeadSize is 0x1234 and the two m_nHxField bits are 3. The getter rebuilds that high
        /// part and passes it to MakeLong.
        /// </summary>
        public int HeadSize
        {
            get
            {
                int result = HdV1Const.MakeLong(m_nHxHeadSize, (m_nHxField >> 14) | (m_cHighHeadSize << 2));
                return result;
            }
            set
            {
                ushort num = (ushort)((value >> 16) & 0xFFFF);
                m_nHxHeadSize = (ushort)(value & 0xFFFF);
                m_nHxField = (ushort)((m_nHxField & 0x3FFF) | (num << 14));
                m_cHighHeadSize = (byte)(num >> 2);
            }
        }

        /// <summary>
        /// Limited to 14 bits (0 to 16383); the setter keeps the two HeadSize bits untouched.
        /// </summary>
        public int FieldCount
        {
            get
            {
                return m_nHxField & 0x3FFF;
            }
            set
            {
                m_nHxField = (ushort)(m_nHxField & 0xC000u);
                m_nHxField |= (ushort)(value & 0x3FFF);
            }
        }

        /// <summary>
        /// For example, HeadSize 200 with 10 records of 32 bytes gives 520.
        /// </summary>
        public int FileLength => HeadSize + RecordCount * m_nHxRecordLen;

        /// <summary>
        /// False when the first byte is zero; otherwise all five bytes are decoded and searched for
        /// the version text.
        /// </summary>
        public bool IsVersion(string version)
        {
            bool flag = m_szFlag.FixedElementField != 0;
            if (flag)
            {
                fixed (byte* source = &m_szFlag.FixedElementField)
                {
                    string str = System.Text.Encoding.ASCII.GetString(source, 5);
                    flag &= str.Contains(version);
                }
            }
            return flag;
        }

        /// <summary>
        /// The data checks run before the version check, so a block that fails both reports
        /// ErrorData. The length argument is the number of bytes available.
        /// </summary>
        public FileValidFlag IsFlagValid(int length)
        {
            if (length < HeadSize || RecordCount < 0 || HeadSize <= 0 || RecordLength <= 0 || FieldCount <= 0)
                return FileValidFlag.ErrorData;
            if (HeadSize < StructHeadSize)
                return FileValidFlag.ErrorData;
            if (!IsVersion(StringTable.GetString641()))
                return FileValidFlag.ErrorVer;
            return FileValidFlag.Valid;
        }

        public int FileDescrLength => FieldCount * sizeof(HdV1FieldDescr);

        public int StructHeadSize => GetHxFileHeadSize(FieldCount, m_cOptions);

        /// <summary>
        /// For example, 5 fields with bit 0 set give the flag size plus 5 descriptors plus 10
        /// extension bytes.
        /// </summary>
        public static int GetHxFileHeadSize(int nCount, byte cOptions)
        {
            int flagSize = sizeof(HdV1FileFlag);
            int descrsSize = nCount * sizeof(HdV1FieldDescr);
            int headSize = flagSize + descrsSize;
            if ((cOptions & 1) != 0)
            {
                headSize += nCount * 2;
            }
            return headSize;
        }

        /// <summary>
        /// Little-endian across three bytes, so values run from 0 to 16777215; the setter drops
        /// bits above 24.
        /// </summary>
        internal int RecordCount
        {
            get
            {
                fixed (byte* source = &m_lRecordSum.FixedElementField)
                {
                    int num = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        num |= source[i] << (i * 8);
                    }
                    return num;
                }
            }
            set
            {
                fixed (byte* ptr = &m_lRecordSum.FixedElementField)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        ptr[i] = (byte)((value >> (i * 8)) & 0xFF);
                    }
                }
            }
        }

        /// <summary>
        /// The setter truncates to 16 bits.
        /// </summary>
        internal int RecordLength
        {
            get
            {
                return m_nHxRecordLen;
            }
            set
            {
                m_nHxRecordLen = (ushort)value;
            }
        }

        /// <summary>
        /// Text missing from FileHeadTypeDict gives Mode.Idle.
        /// </summary>
        internal Mode LookupFormat
        {
            get
            {
                fixed (byte* ptr = &m_szFlag.FixedElementField)
                {
                    string stringFromBytePointer = WeldalioHelper.GetStringFromBytePointer(ptr, System.Text.Encoding.ASCII, int.MaxValue);
                    return FileHeadTypeDict.ContainsKey(stringFromBytePointer) ? FileHeadTypeDict[stringFromBytePointer] : Mode.Idle;
                }
            }
        }

        /// <summary>
        /// Always decodes exactly five bytes, including any zero padding.
        /// </summary>
        public string Version
        { get
            {
                fixed (byte* ptr = &m_szFlag.FixedElementField)
                {
                    string result = System.Text.Encoding.ASCII.GetString(ptr, 5);
                    return result;
                }
            }
        }


        // Built on first use: its keys are hidden StringTable entries, so only the format lookup, which
        // needs them, fails without them, not every use of the file flag.
        private static Dictionary<string, Mode> _fileHeadTypeDict;

        private static Dictionary<string, Mode> FileHeadTypeDict => _fileHeadTypeDict ??= new Dictionary<string, Mode> { { StringTable.GetString634(), Mode.Starting }, { StringTable.GetString635(), Mode.Running }, { StringTable.GetString639(), Mode.Failed }, { StringTable.GetString640(), Mode.Recovering } };

        /// <summary>
        /// Writes only when pdwType is non-null and nCount is at least FieldCount, yet returns
        /// FieldCount either way. fieldDescrs must hold at least FieldCount entries. With bit 0
        /// set, the extension shorts are read right after the descriptors, and each is combined
        /// with its field's m_nType through MakeLong.
        /// </summary>
        public int GetDataType(int* pdwType, HdV1FileFlag* pFileHead, int nCount, List<HdV1FieldDescr> fieldDescrs)
        {
            int fieldCount = FieldCount;
            if (pdwType != null && nCount >= fieldCount)
            {
                if ((m_cOptions & 1) != 0)
                {
                    int hxFileHeadSize = GetHxFileHeadSize(FieldCount, 0);
                    short* ptr = (short*)((byte*)pFileHead + hxFileHeadSize);
                    for (int i = 0; i < fieldCount; i++)
                    {
                        pdwType[i] = HdV1Const.MakeLong(fieldDescrs[i].m_nType, ptr[i]);
                    }
                }
                else
                {
                    for (int j = 0; j < fieldCount; j++)
                    {
                        pdwType[j] = fieldDescrs[j].m_nType;
                    }
                }
            }
            return fieldCount;
        }
    }
}
