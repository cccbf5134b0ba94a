/*
 * Holds one group of codes with an index label and looks up a display name for each code in the
 * static HkManger.HKToken data. Blank codes are dropped when the group is built, and the names are
 * looked up again on every ListName read.
 */
using Weldalio.Sdk;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace module
{
    public class HKSeatsItem
    {
        private string _index = string.Empty;
        public HKSeatsItem(List<string> ListCode)
        {
            this.ListCode = ListCode.Where(it => !it.Equals("") && !it.Equals(" ")).ToList();
        }

        public string GetNameByCode(string code)
        {
            string result = string.Empty;
            try
            {
                // Each entry under Data is matched on the last token of its first child (for an
                // object, its first property's value) and yields the last token of its last child.
                // No match makes First throw, and that or a parse failure returns an empty string.
                result = HkManger.HKToken.Where(it => it.First.Last.ToString().Equals(code)).ToList().First().Last.Last.ToString();
                if (code.Length > 4)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            return result;
        }

        public bool IsNullOrEmpty
        {
            get
            {
                int numberCount = ListCode.Count;
                // The constructor already drops blank codes, so this is true only for an empty
                // ListCode unless ListCode is replaced later.
                if (numberCount.Equals(ListCode.Where(it => it.Equals("") || it.Equals(" ")).Count()))
                {
                    return true;
                }
                return false;
            }
        }
        public int CodeCount
        {
            get
            {
                return ListCode.Count;
            }
        }
        public string Index
        {
            get
            {
                // A label of "0" is stored back as "1", so the displayed numbering starts at one.
                if (_index == null)
                {
                    return "NULL";
                }
                else if (_index.Equals("0"))
                {
                    _index = "1";
                }
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        public List<string> ListCode
        {
            get;set;
        }
        public List<string> ListName
        {
            get
            {
                // Runs a full HKToken search for each code on every read.
                return ListCode.Select(it => GetNameByCode(it)).ToList();
            }
        }
    }
}
