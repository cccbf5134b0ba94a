/*
 * Builds an in-memory index of security codes and names from INI files in a directory and answers
 * substring searches over the code, the uppercase name and the pinyin initials. LoadFromDirectory
 * parses every file into SecurityNameDataItem entries. Search stores the keyword in a field that
 * SearchMatcher reads, filters, orders by the items' own comparison on upper_code, and returns at
 * most max_count matches. Matching also writes is_full_match on the shared items.
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Weldalio.Core.Protocols
{
    public class SecurityNameDataItem : IComparable<SecurityNameDataItem>
    {
        public string SecurityName { get; set; }
        public string name_pinyin { get; internal set; } = string.Empty;
        public string upper_name { get; internal set; } = string.Empty;
        public string upper_code { get; internal set; } = string.Empty;
        /// <summary>
        /// Set by SearchMatcher each time the item matches a search, true only for an exact match.
        /// </summary>
        public bool is_full_match = false;
        public Weldalio.Core.Security security = Core.Security.BadSecurity;

        public override string ToString()
        {
            return upper_code + " " + SecurityName;
        }

        /// <summary>
        /// Uses culture-sensitive string comparison on the uppercased code; Search relies on this
        /// comparison for its ordering.
        /// </summary>
        public int CompareTo(SecurityNameDataItem other)
        {
            var code_result = this.upper_code.CompareTo(other.upper_code);
            return code_result;
        }
    }

    public class SecurityNamesData
    {
        public SecurityNamesData Current
        {
            get
            {
                // Returns the static current instance, which the private constructor builds empty.
                // LoadFromDirectory returns a separate instance and does not set this one.
                return current;
            }
        }
        public bool IsLoaded = false;
        /// <summary>
        /// The item type does not override Equals or GetHashCode, so the set compares by reference.
        /// The same code loaded twice therefore yields two items.
        /// </summary>
        HashSet<SecurityNameDataItem> full_data = new HashSet<SecurityNameDataItem>();
        private string _LastSearchedKeyword = null;

        public TimeSpan _SearchSpan;
        public TimeSpan _LoadSpan;

        private SecurityNamesData()
        {

        }

        public static SecurityNamesData LoadFromDirectory(string directory_path)
        {
            SecurityNamesData result = new SecurityNamesData();
            var file_paths = result.DetectStockNameFiles(directory_path);
            var BeginTime = System.DateTime.Now;
            foreach (var file_path in file_paths)
                result.AppendDataFromFile(file_path);
            var EndTime = System.DateTime.Now;
            result._LoadSpan = EndTime - BeginTime;
            result.IsLoaded = true;
            return result;
        }

        /// <summary>
        /// Filtering and sorting run at the return, after _SearchSpan is taken, so
        /// _SearchSpan measures almost nothing. The result is built before returning,
        /// so a later Search call does not change earlier results.
        /// </summary>
        public IEnumerable<SecurityNameDataItem> Search(string keyword, int max_count)
        {
            var begin_time = System.DateTime.Now;
            // SearchMatcher reads the keyword from this field, so the field must be set before the
            // query is enumerated.
            _LastSearchedKeyword = keyword;
            // OrderBy with SortMatcher returning the item itself uses the default comparer. That
            // comparer falls back to CompareTo, so matches come out ordered by upper_code.
            var intersect_data = from pair in full_data.Where((item) => SearchMatcher(item)).OrderBy((item) => SortMatcher(item))
                                 select pair;

            var end_time = System.DateTime.Now;
            _SearchSpan = end_time - begin_time;

            // A max_count of zero or less gives an empty list.
            return intersect_data.Take(max_count).ToList();
        }

        // 筛选器 
        private bool SearchMatcher(SecurityNameDataItem data_item)
        {
            // An empty keyword is contained in every string, so every item matches. For example,
            // "60" matches code 600000 with is_full_match false, while "600000" sets it true.
            var key = _LastSearchedKeyword.ToUpper();

            if (data_item.upper_code.Contains(key)
                || data_item.name_pinyin.Contains(key)
                || data_item.upper_name.Contains(key))
            {
                data_item.is_full_match = (data_item.upper_code == key || data_item.name_pinyin == key || data_item.upper_name == key);
                return true;
            }
            return false;
        }


        // 排序函数
        private SecurityNameDataItem SortMatcher(SecurityNameDataItem data_item)
        {
            return data_item;
        }

        IEnumerable<string> DetectStockNameFiles(string directory_path)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directory_path);
            // Lists only files directly in the directory, not in subdirectories, and parses each
            // one as INI whatever its extension.
            var file_paths = from fi in directoryInfo.EnumerateFiles() select fi.FullName;
            return file_paths;
        }

        private void AppendDataFromFile(string file_path)
        {
            var ini_dictionary = WeldalioHelper.ParseIniFile(file_path);
            foreach (var section in ini_dictionary)
            {
                foreach (var values in section.Value)
                {
                    //第一组数据是版本号
                    if (values.Key == "ConfigVer")
                        continue;

                    SecurityNameDataItem item = new SecurityNameDataItem();
                    item.upper_code = values.Key.ToUpper();
                    // Splitting on '|' always yields at least one element, so the name field [0]
                    // exists even when the value has no separator. Any further fields are ignored.
                    var split_value_strings = values.Value.Split('|');

                    //这里的Marktet已经失效 
                    item.security = new Security("", values.Key);
                    item.SecurityName = split_value_strings[0];
                    item.upper_name = split_value_strings[0].ToUpper();
                    item.name_pinyin = Pinyin.GetFirstLetters(split_value_strings[0]);

                    full_data.Add(item);
                }
            }
        }

        public static SecurityNamesData current = new SecurityNamesData();
    }
}
