/*
 * Defines data shapes for a table of report entries. DataHeader describes one column with text
 * fields for name, key, width, color, level and alignment. AfterHeader holds one entry, and each
 * of its property setters stores the value and then raises PropertyChanged through RRInfoBase. An
 * entry points to grade, org and res objects that share the same base but use plain
 * auto-properties, so only replacing a whole object on AfterHeader raises a notification. res
 * derives its visibility flag from its tip text.
 */
using System;
using System.ComponentModel;

using System.Windows;

using System.Windows.Controls;



using System.Windows.Media.Animation;



using CefSharp;

using CefSharp.WinForms;

using Newtonsoft.Json;





using System.Windows.Controls;




using Weldalio;


using System.ComponentModel.Composition;

namespace Module.NewsBox
{
    /// <summary>
    /// Every field is a string, including width and level, so any numeric meaning is up to the code
    /// that reads them.
    /// </summary>
    public class DataHeader
    {
        public string name { get; set; }
        public string key { get; set; }
        public string width { get; set; }
        public string color { get; set; }
        public string level { get; set; }
        public string align { get; set; }
    }

    public class AfterHeader : RRInfoBase
    {
        private string _seq;


        private string _news_id;


        private string _title;


        private grade _grade_info;


        private org _org_info;


        private res _res_info;


        private string _pre_year_eps;


        private string _now_year_eps;


        private string _next_year_eps;


        private string _publish_date;


        private string _target_price;


        private string _url;

        public string seq
        {
            get { return _seq; }
            set
            {
                // The value is stored before the event fires, so handlers that read seq see the
                // new value. Assigning the same value again still raises the event.
                _seq = value;
                NotifyPropertyChanged("seq");
            }
        }
        public string news_id
        {
            get { return _news_id; }
            set { _news_id = value; NotifyPropertyChanged("news_id"); }
        }
        public string title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("title"); }
        }
        /// <summary>
        /// The notification fires only when the reference is replaced. Changing grade_name on the
        /// existing object raises nothing here.
        /// </summary>
        public grade grade_info
        {
            get { return _grade_info; }
            set { _grade_info = value; NotifyPropertyChanged("grade_info"); }
        }
        public org org_info
        {
            get { return _org_info; }
            set { _org_info = value; NotifyPropertyChanged("org_info"); }
        }
        public res res_info
        {
            get { return _res_info; }
            set { _res_info = value; NotifyPropertyChanged("res_info"); }
        }
        public string pre_year_eps
        {
            get { return _pre_year_eps; }
            set { _pre_year_eps = value; NotifyPropertyChanged("pre_year_eps"); }
        }
        public string now_year_eps
        {
            get { return _now_year_eps; }
            set { _now_year_eps = value; NotifyPropertyChanged("now_year_eps"); }
        }
        public string next_year_eps
        {
            get { return _next_year_eps; }
            set { _next_year_eps = value; NotifyPropertyChanged("next_year_eps"); }
        }
        public string publish_date
        {
            get { return _publish_date; }
            set { _publish_date = value; NotifyPropertyChanged("publish_date"); }
        }
        public string target_price
        {
            get { return _target_price; }
            set { _target_price = value; NotifyPropertyChanged("target_price"); }
        }
        public string url
        {
            get { return _url; }
            set { _url = value; NotifyPropertyChanged("url"); }
        }
    }

    public class grade : RRInfoBase
    {
        public string grade_name { get; set; }
        public string grade_change { get; set; }
    }

    public class org : RRInfoBase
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
        /// Each set recomputes isVislbityV. Null, empty or whitespace-only text such as "  " gives
        /// false, and any other text gives true.
        /// </summary>
        public string tip
        {
            get { return _tip; }
            set
            {
                _tip = value;
                if (String.IsNullOrWhiteSpace(_tip))
                {
                    isVislbityV = false;
                }
                else
                {
                    isVislbityV = true;
                }
            }
        }

        /// <summary>
        /// The public setter lets callers change the flag apart from tip, until the next tip
        /// assignment recomputes it.
        /// </summary>
        public bool isVislbityV { get; set; }
    }
    public class RRInfoBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with this object as sender and the given name, which callers pass as
        /// their literal property name. With no subscribers, nothing happens.
        /// </summary>
        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }



    }
}
