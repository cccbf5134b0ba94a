/*
 * One marker of a chart point: its btntype, which canvas_data.sort orders by, and its tooltip
 * text; the second constructor copies both fields.
 */
using btntype = Module.Charting.btntype;
using System;

namespace Weldalio.Widgets
{
    public class sub_data
    {
        public btntype sub_type;

        public String tip;

        public sub_data(btntype type, String tip)
        {
            this.sub_type = type;
            this.tip = tip;
        }

        public sub_data(sub_data data)
        {
            this.sub_type = data.sub_type;
            this.tip = data.tip;
        }
    }
}
