/*
 * Holds the data behind an after-header entry. AfterHeader's setters store each value and then
 * call NotifyPropertyChanged with that property's name, so listeners learn of every assignment.
 * The grade, org and res classes raise no notifications of their own.
 */
using System;

namespace Weldalio.Widgets
{
    public class AfterHeader : RRInfoBase
    {
        private string _title;
        public string title { get { return _title; } set { _title = value;NotifyPropertyChanged("title"); } }

        private grade _grade_info;
        /// <summary>
        /// Only replacing the whole grade object notifies; editing grade_name or grade_change on
        /// the current object raises no event.
        /// </summary>
        public grade grade_info { get { return _grade_info; }set { _grade_info = value; NotifyPropertyChanged("grade_info"); } }

        private org _org_info;
        public org org_info { get { return _org_info; } set { _org_info = value; NotifyPropertyChanged("org_info"); } }

        private res _res_info;
        public res res_info { get { return _res_info; } set { _res_info = value; NotifyPropertyChanged("res_info"); } }

        private string _eps;
        public string eps { get { return _eps; } set { _eps = value; NotifyPropertyChanged("eps"); } }

        private string _publish_date;
        public string publish_date { get { return _publish_date; } set { _publish_date = value; NotifyPropertyChanged("publish_date"); } }

        private string _target_price;
        public string target_price { get { return _target_price; } set { _target_price = value; NotifyPropertyChanged("target_price"); } }

        private string _url;
        public string url { get { return _url; } set { _url = value; NotifyPropertyChanged("url"); } }
    }
    public class grade: RRInfoBase
    {
        public string grade_name { get; set; }
        public string grade_change { get; set; }
    }
    public class org: RRInfoBase
    {
        public string org_name { get; set; }
        public string org_url { get; set; }
    }
    public class res : RRInfoBase
    {
        public string res_name { get; set; }
        public string res_url { get; set; }
        private string _tip;
        /// <summary>
        /// Sets isVislbityV to true only when tip has a non-whitespace character, e.g. "  " gives
        /// false and "note" gives true; neither raises an event.
        /// </summary>
        public string tip { get { return _tip; } set { _tip = value;
                isVislbityV = !String.IsNullOrWhiteSpace(_tip);
            } }
        /// <summary>
        /// Also settable directly, so it can disagree with tip until tip is next assigned.
        /// </summary>
        public bool isVislbityV { get; set; }
    }
}
