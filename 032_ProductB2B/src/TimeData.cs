/*
 * Checks whether a given day string appears among the day tokens that a regular expression pulls
 * out of a text blob. IsJYROnToday parses the blob and tests membership, and it answers false
 * whenever any step throws. As a side effect, each parse refills the static AllDayData with the
 * tokens it found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Product.B2B
{
    public class TimeData
    {
        #region  节假日日期

        //业务办理日的判定

        public static bool IsJYROnToday(string oneyesrdata, string today)
        {
            bool isjyr = false;

            // A null blob makes Regex.Matches throw, and the catch turns that into false.
            try
            {
                if (IsHaveOrNO(GetListByStr(oneyesrdata), today))
                {
                    isjyr = true;
                }
                else
                {
                    isjyr = false;
                }
            }
            catch (Exception ex)
            {
                isjyr = false;
            }

            return isjyr;
        }

        //是否名录内
        private static bool IsHaveOrNO(List<string> list, string today)
        {
            // List.Contains uses exact, case-sensitive string equality, so today must match a
            // stripped token character for character.
            if (list.Contains(today))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //将里面MSG的节假日data转存为Listdata
        private static List<string> GetListByStr(string s)
        {
            //正则，使s的items键值内容成为list
            List<string> listData = new List<string>();

            // AllDayData is static and refilled on every call, so it always holds the tokens of
            // the most recent blob, shared by all callers.
            if (AllDayData.Count != 0)
            {
                AllDayData.Clear();
            }

            // Each match is the literal s:4: followed by exactly six characters of any kind.
            // Quotes are then removed, so a quoted four-character value becomes those four
            // characters, while a tail without quotes keeps all six.
            foreach (Match m in Regex.Matches(s, "s:4:......"))
            {
                string listdata = m.Value.Replace("\"", "").Replace("s:4:", "");
                listData.Add(listdata);
                AllDayData.Add(listdata);
            }

            return listData;
        }

        //放置非工作日字段
        public static List<string> AllDayData = new List<string>();

        #endregion  


        string str = string.Empty;
    }

}
