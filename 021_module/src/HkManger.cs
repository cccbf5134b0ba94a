/*
 * Downloads a JSON reference file once from the info server into users\config\hkdata.ini, caches
 * its text and parsed Data token, and turns quote field values into a flat list of code tokens and
 * sign markers. GetData splits each field value on spaces into a four-column DataTable.
 * GetListByDataTable then reads that table column by column, orders the markers in each column
 * with SortHkItemList, and adds one extra marker with AddLastIndex. GetMaiRuDic and GetMaiChuDic
 * cut a field dictionary into its first and second blocks of ten entries. All state is static and
 * is shared by every caller.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Common;
using InfoServerFileReplyData = Weldalio.Sdk.Quotes.InfoServerFileReplyData;

namespace module
{
    public static class HkManger
    {
        /// <summary>
        /// rowCount is only a capacity hint; GetListByDataTable indexes four lists by the position
        /// of each name in listName, so listName must not grow beyond four names.
        /// </summary>
        private static int rowCount = 4;
        public static List<string> listName =new List<string>(rowCount)
        {
            "hk1",
            "hk2",
            "hk3",
            "hk4",
        };

        private static string _allData = string.Empty;
        public static string AllHKData
        {
            get
            {
                try
                {
                    // Only an empty cache triggers a read, so while the file is missing the cache
                    // stays empty and the file is checked again on every access.
                    if (_allData.Length == 0)
                    {
                        string hkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\config\\hkdata.ini");

                        if (File.Exists(hkPath))
                        {
                            _allData = File.ReadAllText(hkPath);
                        }
                    }
                    return _allData;
                }
                catch (Exception ex)
                {
                    // Exceptions surface only for users listed in RuntimeMonitor.ListUsers;
                    // everyone else gets the cached text, which may be empty.
                    if (RuntimeMonitor.ListUsers.Any(it => it.Equals(Helpers.GetCurUserName())))
                    {
                        throw ex;
                    }
                    return _allData;
                }
            }
        }

        private static JToken _jtoken;
        public static JToken HKToken
        {
            get
            {
                // Parsed once and reset by WriteDataInLocal, so a new download is seen on the
                // next read.
                if (_jtoken == null)
                {
                    // JObject.Parse throws on an empty string, so reading this before hkdata.ini
                    // exists fails; GetNameByCode catches that.
                    _jtoken = JObject.Parse(AllHKData);
                }
                // The Data indexer returns null when the root object has no such property.
                return _jtoken["Data"];
            }
        }

        public static DataTable HKTable
        {
            get;set;
        }
        public static List<string> list
        {
            get;
            set;
        }

        private static List<string> SortHkItemList(List<string> item_list)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < item_list.Count; i++)
            {
                if (item_list[i].Contains("+") || item_list[i].Contains("-"))
                {
                    if (item_list[i].Contains("s"))
                    {
                        // Replacing 's' with a space turns e.g. "-12s" into "-12 ", which
                        // Convert.ToInt16 parses with its sign and trailing blank; Math.Abs then
                        // gives 12. Tokens such as "--" have no 's' and are not counted.
                        var num = Math.Abs(Convert.ToInt16(item_list[i].Replace('s', ' ')));
                        if (!num.Equals((short)0)){
                            list.Add(num);
                        }
                    }
                }
            }

            // Only the first two nonzero magnitudes are compared: ["-2s","a","-1s","b"] gives 2 >
            // 1, so the list is reversed in place to ["b","-1s","a","-2s"]. The caller's list
            // itself is changed and returned.
            if (list.Count >= 2 && list[0] > list[1])
            {
                item_list.Reverse();
            }

            return item_list;
        }

        public static List<string> GetListByDataTable()
        {
            // A table of 11 or more rows loses only its last row, so 12 rows come out as 11.
            if (HKTable.Rows.Count >= 11)
            {
                HKTable.Rows.RemoveAt(HKTable.Rows.Count - 1);
            }

            List<List<string>> lt = new List<List<string>>(rowCount)
            {
                new List<string>(),
                new List<string>(),
                new List<string>(),
                new List<string>()
            };

            // Transposes the table so that lt[i] collects column listName[i] from every row, top
            // to bottom.
            foreach (DataRow it in HKTable.Rows)
            {
                for (int i = 0; i < listName.Count; i++)
                {
                    lt[i].Add(it[listName[i]].ToString());
                }
            }

            List<string> tempAll = new List<string>();

            // Columns are appended one after another, so the result runs down hk1 first, then hk2,
            // and so on.
            lt.ForEach(it =>
            {
                tempAll.AddRange(SortHkItemList(it));
            });

            AddLastIndex(tempAll);

            return tempAll;
        }

        /// <summary>
        /// Finds the last marker before the first empty entry and inserts the next marker after it,
        /// with the same sign and a magnitude one higher.
        /// </summary>
        private static void AddLastIndex(List<string> list)
        {
            string listItem = string.Empty;

            bool _positive = false;
            int _index = 0;
            foreach (var item in list)
            {
                if (item.Contains("+"))
                {
                    listItem = item;
                    _positive = true;
                }
                else if (item.Contains("-"))
                {
                    _positive = false;
                    listItem = item;
                }

                // The first empty entry, such as a DBNull cell from a short row, marks the insert
                // position and ends the scan, so only markers before it count.
                if (string.IsNullOrEmpty(item))
                {
                    _index = list.IndexOf(item);
                    break;
                }
            }
            int num = 0;
            if (!listItem.Equals("--") && !string.IsNullOrWhiteSpace(listItem))
            {
                // Example: "+9s" becomes "9s", which does not parse, so the trailing 's' is
                // dropped and 9 + 1 gives "+10s". A bare "+9" parses directly to 10.
                var Index = listItem.Remove(0, 1);
                if (int.TryParse(Index, out num))
                {
                    num += 1;
                }
                else
                {
                    num = int.Parse(Index.Remove(Index.Length - 1, 1)) + 1;
                }
            }

            // When no marker was found, or the last one is "--" (which takes the minus branch),
            // num stays 0 and the result is "-0s".
            if (_positive)
            {
                listItem = "+" + num + "s";
            }
            else
            {
                listItem = "-" + num + "s";
            }

            // The list holds four entries per table row, so it reaches 40 at ten rows and the
            // marker is appended. Below that it is inserted at the first empty entry, or at the
            // front when there is no empty entry.
            if (list.Count < 40)
            {
                list.Insert(_index,listItem);
            }
            else
            {
                list.Add(listItem);
            }
        }

        public static List<string> GetData(Dictionary<Field,FieldValue> dic)
        {
            DataTable dt = new DataTable();
            for (int i = 0; i < listName.Count; i++)
            {
                dt.Columns.Add(new DataColumn(listName[i]));
            }

            foreach (var item in dic.Values)
            {
                var _lst = item.ToString().Split(' ').Where(it2 => { return !string.IsNullOrEmpty(it2) && !string.IsNullOrWhiteSpace(it2); }).ToList();
                var row = dt.NewRow();
                // Tokens fill the columns left to right. A value with fewer than four tokens
                // leaves DBNull in the rest, which later becomes an empty entry, and a fifth token
                // has no column to go into.
                for (int j = 0; j < _lst.Count; j++)
                {
                    row[j] = _lst[j];
                }
                dt.Rows.Add(row);
            }

            // Both static properties are replaced, so the last call's result is what every reader
            // sees.
            HKTable = dt;
            list = GetListByDataTable();
            return list;
        }

        public static void QingQiu(RequestRepliedEventHandler b =null)
        {
            // Downloads only while the flag is unset; WriteDataInLocal sets it after a successful
            // write.
            if (Helpers.IsRecordedHkWiWeiData.Equals(false))
            {
                InfoServerFileRequestArgs arg = new InfoServerFileRequestArgs("/client/hk270.json");
                DataService.Current.Provider.SendRequest(arg)
                .RequestReplied((sender, e) =>
                {
                    WriteDataInLocal(((InfoServerFileReplyData)e).data);
                    GC_Timer_Instance.GetInstance().AddNewRequest(sender);
                });
            }
        }

        public static void WriteDataInLocal(string data)
        {
            try
            {
                if (Helpers.IsRecordedHkWiWeiData)
                {
                    return;
                }

                // The caches are cleared before writing, so the next AllHKData or HKToken read
                // loads the new file.
                _allData = string.Empty;
                _jtoken = null;
                string recordStr = data;
                string hkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\config\\hkdata.ini");
                File.WriteAllText(hkPath, recordStr);
                // The flag is set last, so a failed write leaves it unset and a later QingQiu
                // downloads again.
                Helpers.IsRecordedHkWiWeiData = true;
            }
            catch (Exception ex)
            {
                if (RuntimeMonitor.ListUsers.Any(it => it.Equals(Helpers.GetCurUserName())))
                {
                    throw ex;
                }
                return;
            }
        }

        public static Dictionary<Field,FieldValue> GetMaiRuDic(Dictionary<Field, FieldValue> dict)
        {
            Dictionary<Field, FieldValue> dic = new Dictionary<Field, FieldValue>();
            // With fewer than 10 entries the result is empty rather than partial; the cut follows
            // the dictionary's enumeration order.
            if (dict.Count >= 10)
            {
                dic = dict.Take(10).ToDictionary(it => it.Key, it => it.Value);
            }
            return dic;
        }

        public static Dictionary<Field,FieldValue> GetMaiChuDic(Dictionary<Field, FieldValue> dict)
        {
            Dictionary<Field, FieldValue> dic = new Dictionary<Field, FieldValue>();
            // Takes entries 11 to 20 in enumeration order; with fewer than 20 entries the result
            // is empty.
            if (dict.Count >= 20)
            {
                dic = dict.Skip(10).Take(10).ToDictionary(it => it.Key, it => it.Value);
            }
            return dic;
        }
    }
}
