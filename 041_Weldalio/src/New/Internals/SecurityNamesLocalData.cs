/*
 * Keeps an in-memory set of security codes and names read from INI files and answers keyword
 * searches over it. LoadFromDirectory parses every file in one directory into search entries and
 * then sets IsLoaded. Search filters those entries by code, name or name initials and orders them
 * by code. The keyword is kept in a field that the matcher reads, so each query depends on the
 * most recent Search call.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Sdk;

namespace Weldalio.New.Internals
{
    public class SecurityNamesLocalData
    {
        public static SecurityNamesLocalData current = new SecurityNamesLocalData();
        public bool IsLoaded = false;

        /// <summary>
        /// Instance accessor that returns the shared static instance, not necessarily this one.
        /// </summary>
        public SecurityNamesLocalData Current
        {
            get
            {
                return current;
            }
        }

        HashSet<SecurityNameSearchResult> full_data = new HashSet<SecurityNameSearchResult>();

         
        public void LoadFromDirectory(string directory_path)
        {
            
            var data_files = DetectStockNameFiles(directory_path);

            var start_time = DateTime.Now;

            foreach (var file in data_files)
            {
                AppendDataFromFile(file);
            }

            var end_time = DateTime.Now;

            _LoadSpan = end_time - start_time;

            this.IsLoaded = true;

        }

        string _LastSearchedKeyword;
        public TimeSpan _SearchSpan;
        public TimeSpan _LoadSpan;
        public IEnumerable<SecurityNameSearchResult> Search(string keyword, int max_count)
        {
            var start_time = DateTime.Now;

            _LastSearchedKeyword = keyword;
            var q = full_data.Where(SearchMatcher).OrderBy(SortMatcher);

            var end_time = DateTime.Now;

            _SearchSpan = end_time - start_time;

            return q.Take(max_count);
        }

        bool SearchMatcher(SecurityNameSearchResult sr)
        {
            var keyword_uper = _LastSearchedKeyword.ToUpper();

            // The keyword is upper-cased before matching; an empty keyword is contained in every
            // string, so all entries match, and a null keyword throws on ToUpper.
            if (sr.upper_code.Contains(keyword_uper) ||
                sr.name_pinyin.Contains(keyword_uper) ||
                sr.upper_name.Contains(keyword_uper))
            {
                // The flag is reset on each check so a full match from an earlier search doesn't
                // linger; e.g. keyword "600" against code "600000" matches but is not full, while
                // "600000" is.
                sr.is_full_match = false;
                if(sr.upper_code == keyword_uper ||
                    sr.name_pinyin == keyword_uper ||
                    sr.upper_name == keyword_uper)
                {
                    sr.is_full_match = true;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returning the entry itself makes OrderBy use SecurityNameSearchResult.CompareTo,
        /// ordering results by upper_code.
        /// </summary>
        SecurityNameSearchResult SortMatcher(SecurityNameSearchResult sr)
        {
            return sr;
        }

        IEnumerable<String> DetectStockNameFiles(string directory_path)
        {
            var d = new DirectoryInfo(directory_path);

            // Only files directly inside the directory are listed, not those in subdirectories.
            return d.EnumerateFiles().Select(fi => fi.FullName);
        }

        void AppendDataFromFile(string file_path)
        {
            var file_data = WeldalioHelper.ParseIniFile(file_path);

            foreach (var section in file_data)
            {
                foreach (var entry in section.Value)
                {
                    // Every key in every section is taken as a security code except ConfigVer.
                    if (entry.Key == "ConfigVer")
                        continue;


                    var sr = new SecurityNameSearchResult();
                    sr.upper_code = entry.Key.ToUpper();

                    // The name is the text before the first '|'; Split always returns at least one
                    // item, so vals[0] exists even when the value has no '|'.
                    var vals = entry.Value.Split('|');
                    sr.security = new Security((Market)"", new Code(entry.Key));
                    sr.upper_name = vals[0].ToUpper();
                    sr.name_pinyin = Pinyin.GetFirstLetters(vals[0]);
                    
                    full_data.Add(sr);
                }
            }
        }
    }
}
