/*
 * Orders periods by a sortable id: custom periods use their own id, other ids are translated by
 * GetRealId, and the comparison is ascending on the result.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class Period_list_comparer : IComparer<Period>
    {
        bool is_decend = true; // default

        /// <param name="is_data_decend"></param>
        public Period_list_comparer(bool is_data_decend)
        {
            is_decend = is_data_decend;
        }

        /// <param name="id"></param>
        /// <returns></returns>
        public int GetRealId(int id)
        {
            // Ids above 12288 are taken as already translated; listed ids are mapped and any other
            // id is kept.
            if (id > 12288) return id;
            int real_period_id = 16385;
            switch (id)
            {
                case 5: real_period_id = 16385; break;
                // Example: 1-minute (15) becomes 12289 and 60-minute (19) becomes 12348, so minute
                // periods sort before daily (16385) and weekly (20481).
                case 15: real_period_id = 12289; break;
                case 11: real_period_id = 20481; break;
                case 12: real_period_id = 24577; break;
                case 13: real_period_id = 24579; break;
                case 14: real_period_id = 28673; break;
                case 16: real_period_id = 12293; break;
                case 17: real_period_id = 12303; break;
                case 18: real_period_id = 12318; break;
                case 19: real_period_id = 12348; break;
                default: real_period_id = id; break;
            }
            return real_period_id;
        }

        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public virtual int Compare(Period x, Period y)
        {
            int id1 = x.IsCustom ? x.Id() : GetRealId(x.Id());
            int id2 = y.IsCustom ? y.Id() : GetRealId(y.Id());
            return id1.CompareTo(id2);
        }
    }
}
