using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Core.DataModel;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Helpers of the quote protocol: the GBK text of binary packs, Unix time stamps (seconds,
    /// milliseconds, microseconds) and the key=value texts that requests and replies carry.
    /// </summary>
    public static partial class WeldalioHelper
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static Encoding GbkEncoding { get; } = Encoding.GetEncoding(936);

        /// <summary>
        /// Seconds since the epoch, as local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(this long seconds) => UnixEpoch.AddSeconds(seconds).ToLocalTime();

        public static DateTime UnixMilliTimeStampToDateTime(long milliseconds) => UnixEpoch.AddMilliseconds(milliseconds).ToLocalTime();

        public static DateTime ConvertMicroSecondsStampToDateTime(long microseconds) => UnixEpoch.AddTicks(microseconds * 10).ToLocalTime();

        /// <summary>
        /// Seconds since the epoch of a local (or unspecified) time.
        /// </summary>
        public static long DateTimeToUnixTimeStamp(this DateTime time) =>
            (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;

        public static long UtcDateTimeToUnixTimeStamp(DateTime utcTime) =>
            (long)(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc) - UnixEpoch).TotalSeconds;

        /// <summary>
        /// Seconds from 1970-01-01 00:00 to the wall-clock time given, with no time zone applied.
        /// </summary>
        public static long DateTimeToLocalUnixTimeStamp(DateTime time) =>
            (long)(DateTime.SpecifyKind(time, DateTimeKind.Utc) - UnixEpoch).TotalSeconds;

        /// <summary>
        /// The ways the callers name their INI reads. Files are GBK text unless UTF8 is given;
        /// values are trimmed (TrimValue) in every read; EscapeIniString turns \\, \n, \r, \t and
        /// \" in values into the characters they stand for.
        /// </summary>
        [Flags]
        public enum ParseIniFlag
        {
            None = 0,
            AllowNoQuote = 1,
            EscapeIniString = 2,
            AddKeyword = 4,
            Unified = 8,
            ReadFromFile = 16,
            FileName_WithoutPath = 32,
            FileName_WithoutExtention = 64,
            TrimValue = 128,
            UTF8 = 256,
        }

        /// <summary>
        /// Sections and key=value entries of an INI file, read as the flag says (IniHelpers' reader);
        /// an empty dictionary when the file is missing or cannot be read.
        /// </summary>
        public static IniDictionary ParseIniFile(string iniFilePath, ParseIniFlag flag = ParseIniFlag.None)
        {
            try
            {
                using (var stream = System.IO.File.OpenRead(iniFilePath))
                {
                    return ParseIni(stream, flag);
                }
            }
            catch (Exception)
            {
                return new IniDictionary();
            }
        }

        /// <summary>
        /// As ParseIniFile, for INI text already read (a download).
        /// </summary>
        public static IniDictionary ParseIniString(string iniText)
        {
            using (var stream = new System.IO.MemoryStream(GbkEncoding.GetBytes(iniText ?? string.Empty)))
            {
                return ParseIni(stream, ParseIniFlag.None);
            }
        }

        private static IniDictionary ParseIni(System.IO.Stream stream, ParseIniFlag flag)
        {
            var parsed = Weldalio.Core.Helpers.IniHelpers.ParseIniFile(stream, Weldalio.Core.Helpers.ParseIniFlag.TrimSpace,
                (flag & ParseIniFlag.UTF8) != 0 ? Encoding.UTF8 : GbkEncoding);
            var result = new IniDictionary();
            foreach (var section in parsed)
            {
                var copy = new IniSection();
                foreach (var entry in section.Value)
                {
                    copy.Add(entry.Key, (flag & ParseIniFlag.EscapeIniString) != 0 ? UnescapeIniString(entry.Value) : entry.Value);
                }
                result.Add(section.Key, copy);
            }
            return result;
        }

        private static string UnescapeIniString(string value) =>
            System.Text.RegularExpressions.Regex.Replace(value, @"\\([\\nrt""])", match =>
                match.Groups[1].Value == "n" ? "\n" : match.Groups[1].Value == "r" ? "\r" : match.Groups[1].Value == "t" ? "\t" : match.Groups[1].Value);

        /// <summary>
        /// The length of the zero-terminated string that starts at start (to the end of bytes
        /// when no zero follows).
        /// </summary>
        public static int GetStringLength(byte[] bytes, int start)
        {
            var end = Array.IndexOf(bytes, (byte)0, start);
            return (end < 0 ? bytes.Length : end) - start;
        }

        /// <summary>
        /// Splits text into key=value entries at the separators ('&amp;' when none are given); an
        /// entry without '=' is skipped and a later key replaces an earlier one. Keys are looked up
        /// without regard to case when ignoreKeyCase is set.
        /// </summary>
        public static Dictionary<string, string> ParseKeyValueString(string text, bool ignoreKeyCase = true, params char[] separators)
        {
            var result = ignoreKeyCase
                ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            var splitters = separators == null || separators.Length == 0 ? new[] { '&' } : separators;
            foreach (var entry in text.Split(splitters, StringSplitOptions.RemoveEmptyEntries))
            {
                var equal = entry.IndexOf('=');
                if (equal > 0)
                {
                    result[entry.Substring(0, equal)] = entry.Substring(equal + 1);
                }
            }
            return result;
        }

        /// <summary>
        /// key=value entries joined by '&amp;', in the dictionary's order, values URL-encoded.
        /// </summary>
        public static string MakeQueryString(IEnumerable<KeyValuePair<string, string>> parameters) =>
            string.Join("&", parameters.Select(kv => kv.Key + "=" + EncodeUrl(kv.Value)));

        public static string EncodeUrl(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// The count bits of bits that start at start, read as an unsigned number (the first bit lowest).
        /// </summary>
        public static uint SubBitsToUInt32(System.Collections.BitArray bits, int start, int count)
        {
            uint result = 0;
            for (int i = 0; i < count; i++)
            {
                if (bits[start + i])
                {
                    result |= 1u << i;
                }
            }
            return result;
        }

        /// <summary>
        /// The rows of a reply table as field dictionaries: a column named "Field_&lt;id&gt;" is the
        /// quote field of that id; other columns and empty cells are left out.
        /// </summary>
        public static List<Dictionary<Field, FieldValue>> DataSetToDictionaryList(this System.Data.DataTable table)
        {
            var result = new List<Dictionary<Field, FieldValue>>();
            if (table == null)
            {
                return result;
            }
            var fields = new Dictionary<System.Data.DataColumn, Field>();
            foreach (System.Data.DataColumn column in table.Columns)
            {
                if (column.ColumnName.StartsWith("Field_") && uint.TryParse(column.ColumnName.Substring(6), out uint id))
                {
                    fields[column] = Weldalio.Core.Data.DataModelConstants.GetQuoteField(id, TradeClass.Stock);
                }
            }
            foreach (System.Data.DataRow row in table.Rows)
            {
                var values = new Dictionary<Field, FieldValue>();
                foreach (var pair in fields)
                {
                    if (!row.IsNull(pair.Key))
                    {
                        values[pair.Value] = new FieldValue(row[pair.Key]);
                    }
                }
                result.Add(values);
            }
            return result;
        }

        /// <summary>
        /// The struct T laid over bytes from offset (its marshalled size must fit).
        /// </summary>
        public static T BytesToStruct<T>(this byte[] bytes, int offset) where T : struct
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                return System.Runtime.InteropServices.Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject() + offset);
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[] CombineBytes(params byte[][] parts)
        {
            var result = new byte[parts.Sum(part => part?.Length ?? 0)];
            var offset = 0;
            foreach (var part in parts.Where(part => part != null))
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            return result;
        }
    }
}
