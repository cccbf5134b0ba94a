/*
 * Static helpers for the config_set project: a text/code pair for list controls, P/Invoke
 * declarations into shared_table.dll, INI file access over the kernel32 profile functions, and
 * Base64 conversion. The members are independent of one another. The shared-table functions take
 * an IntPtr handle of the kind returned by ShareTableReadTable or ShareTableColumn, plus column
 * and row indexes where a cell is read.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Web;
using System.Windows.Forms;


namespace config_set
{
    public class UtilClass
    {
        /// <summary>
        /// Pairs a display string with an integer code. ToString returns only the text, which is
        /// what list controls show for an added object.
        /// </summary>
        public class ListItem
        {
            string m_text;
            int m_code;
            public ListItem(string _text, int _code)
            {
                m_text = _text;
                m_code = _code;
            }
            public string text { get { return m_text; } set { m_text = value; } }
            public int code { get { return m_code; } set { m_code = value; } }
            public override string ToString()
            {
                return m_text;
            }
        }
        const string shared_table = "shared_table.dll";
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr ShareTableReadTable(byte[] lpAppName, UInt32 dataType);

        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 ShareTableBufferSize(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr ShareTableBuffer(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 ShareTableColumnCount(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 ShareTableRecordCount(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShareTableReadDelete(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern double ShareTableToDouble(IntPtr handle, UInt32 iCol, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 ShareTableToInt32(IntPtr handle, UInt32 iCol, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 ShareTableToInt64(IntPtr handle, UInt32 iCol, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 ShareTableToTime(IntPtr handle, UInt32 iCol, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ShareTableToHXLong(IntPtr handle, UInt32 iCol, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 ShareTableToHXLong64(IntPtr handle, UInt32 iCol, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 ShareTableToString(IntPtr handle, UInt32 iCol, UInt32 iRow, byte[] buf, UInt32 len);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr ShareTableColumn(IntPtr handle, UInt32 index);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 ShareColumnGetType(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern double ShareColumnToDouble(IntPtr handle, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 ShareColumnToInt32(IntPtr handle, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 ShareColumnToInt64(IntPtr handle, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 ShareColumnToTime(IntPtr handle, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ShareColumnToHXLong(IntPtr handle, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 ShareColumnToHXLong64(IntPtr handle, UInt32 iRow);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 ShareColumnToString(IntPtr handle, UInt32 iRow, byte[] buf, UInt32 len);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 ShareColumnRecordCount(IntPtr handle);
        [DllImport(shared_table, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 ShareColumnName(IntPtr handle);

        [DllImport("kernel32")]//写Ini文件
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]//读Ini文件
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        /// <summary>
        /// Declared with CharSet.Auto and an IntPtr buffer, so ReadIniAllKeys reads the result back
        /// with Marshal.PtrToStringAuto.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt32 GetPrivateProfileSection(string lpAppName, IntPtr lpReturnedString, UInt32 nSize, string lpFileName);


        /// <summary>
        /// Returns the kernel32 result widened to long; a nonzero value means the write succeeded.
        /// </summary>
        public static long WriteIniValue(string section, string key, string val, string filePath)
        {//section=配置节，key=键名，val=键值，filePath=路径
            return (WritePrivateProfileString(section, key, val, filePath));
        }
        /// <summary>
        /// Reads into a 1024-character buffer, so longer values come back truncated. When the key
        /// is missing, the Win32 call copies def instead. Any exception is swallowed, and whatever
        /// the buffer holds is returned, which is empty if nothing was written.
        /// </summary>
        public static string ReadIniValue(string section, string key, string def, string filePath)
        {
            StringBuilder temp = new StringBuilder(1024);
            try
            {
                int i = GetPrivateProfileString(section, key, def, temp, 1024, filePath);
            }
            catch (Exception)
            {
            }
            return temp.ToString();

        }
        public static string[] ReadIniAllKeys(string section, string filePath)
        {
            // 327670 characters are allocated, which is 655340 bytes since sizeof(char) is 2.
            UInt32 MAX_BUFFER = 327670;
            string[] entrys = new string[0];
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((Int32)MAX_BUFFER * sizeof(char));
            UInt32 bytesReturned = GetPrivateProfileSection(section, pReturnedString, MAX_BUFFER, filePath);
            // GetPrivateProfileSection returns nSize - 2 (here 327668) when the section does not
            // fit, and that case yields an empty array. A zero return also ends with an empty
            // array, because splitting an empty string with RemoveEmptyEntries gives no entries.
            if (!(bytesReturned == MAX_BUFFER - 2) || (bytesReturned == 0))
            {
                // The section arrives as null-separated key=value strings, so each element is a
                // whole key=value line, not a bare key. bytesReturned counts characters, not
                // bytes.
                entrys = Marshal.PtrToStringAuto(pReturnedString, (Int32)bytesReturned).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Freed once the managed string has been built from it.
            Marshal.FreeCoTaskMem(pReturnedString);  //释放内存空间
            return entrys;
        }
        /// <summary>
        /// Splits on every '=' and accepts exactly two parts. "a=b" gives key a and value b, "a="
        /// gives an empty value, and "a=b=c" returns false with both outputs set to empty strings.
        /// </summary>
        public static bool SpliteKeyValue(string str, out string key, out string value)
        {
            string[] kv = str.Split(new char[] { '=' });
            if (kv.Length == 2)
            {
                key = kv[0];
                value = kv[1];
                return true;
            }
            key = "";
            value = "";
            return false;
        }
        /// <summary>
        /// Converts the text with the given Encoding, then to Base64; for example, UTF-8 "ab"
        /// becomes bytes 61 62 and then "YWI=". Only the Base64 step is inside the try, and if it
        /// throws, the original text is returned.
        /// </summary>
        public static string EncodeBase64(Encoding encode, String source)
        {
            byte[] bytes = encode.GetBytes(source);
            string str = "";
            try
            {
                str = Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {

                str = source;
            }
            return str;
        }
        /// <summary>
        /// Null input gives an empty string. FromBase64String runs outside the try, so malformed
        /// Base64 throws to the caller. Only a failure in the Encoding step falls back to returning
        /// the input unchanged.
        /// </summary>
        public static string DecodeBase64(Encoding encode, String result)
        {
            String decode = "";
            if (result == null) return decode;
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch (Exception)
            {
                decode = result;
            }
            return decode;
        }

    }
}
