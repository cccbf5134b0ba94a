/*
 * Groups markers sharing one time and x-position into a single point. The first constructor starts
 * sub_list with one marker, more can be added to it, and sort orders them by sub_type.
 */
using btntype = Module.Charting.btntype;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class canvas_data
    {
        public DateTime time;
        public double X;
        public List<sub_data> sub_list = new List<sub_data>();


        public canvas_data(DateTime time, double X, btntype type, String tooltip)
        {
            this.time = time;
            this.X = X;
            this.sub_list.Add(new sub_data(type, tooltip));
        }

        /// <summary>
        /// The copy takes only time and X; its sub_list starts empty.
        /// </summary>
        public canvas_data(canvas_data item)
        {
            this.time = item.time;
            this.X = item.X;
        }

        public void sort()
        {
            if (sub_list.Count > 1)
            {
                // Sorts in ascending sub_type order; lists with zero or one entry are skipped.
                sub_list.Sort(delegate (sub_data rep1, sub_data rep2)
                {

                    if (rep1.sub_type > rep2.sub_type)
                        return 1;
                    else if (rep1.sub_type == rep2.sub_type)
                        return 0;
                    else
                        return -1;
                });
            }
        }
    }
}
