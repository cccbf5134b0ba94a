/*
 * Holds the data types and label for kxyd markers. kxyd_time_info groups several kxyd_item_info
 * entries under one time and picks the one with the greatest Wight. kxyd_series_data holds
 * kxyd_series_point values, each carrying price fields and a percentage change computed from its
 * previous close at construction. KXYDLabel is a text label linked to its neighbours, and it
 * rebuilds its date and title text from its Tag point whenever its kxyd_state changes.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.Widgets
{
    public class kxyd_time_info
    {
        public DateTime time;
        public List<kxyd_item_info> items = new List<kxyd_item_info>();

        public kxyd_time_info(DateTime time)
        {
            this.time = time;
        }

        public kxyd_item_info get_weightes_item()
        {
            // A single item is returned directly. Otherwise the first item with the strictly
            // greatest Wight wins, so ties keep the earlier one. An empty list gives null.
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                kxyd_item_info itf = null;
                foreach (var itm in items)
                {
                    if (itf == null)
                    {
                        itf = itm;
                    }
                    else if (itm.Wight > itf.Wight)
                    {
                        itf = itm;
                    }
                }
                return itf;
            }
        }
    }

    public class kxyd_item_info
    {
        public long info_time;
        public string titile = string.Empty;
        public string Summary = string.Empty;
        public string url = string.Empty;
        public int Wight;
    }

    public class kxyd_series_data : ISeriesData
    {
        public bool is_empty
        {
            get
            {
                return points.Count == 0;
            }
        }

        public double stick_width
        {
            get
            {
                return m_stick_width;
            }

            set
            {
                m_stick_width = value;
            }
        }

        public double stick_interval
        {
            get
            {
                return m_stick_interval;
            }

            set
            {
                m_stick_interval = value;
            }
        }

        public List<kxyd_series_point> points = new List<kxyd_series_point>();
        private double m_stick_width = 5;
        private double m_stick_interval = 2;
    }

    public class kxyd_series_point : i_series_point
    {
        public DateTime date_time;
        public long info_time;
        private string url;
        public double close, hight, low, open;
        public double percentage;
        public double pre;
        public System.Windows.Point point;
        public double range_max, range_min;
        public string titile = string.Empty;
        public int weight;

        /// <summary>
        /// Only info_time is set, and every other field keeps its default.
        /// </summary>
        public kxyd_series_point()
        {
            this.info_time = 0;
        }

        public kxyd_series_point(int Wight,
                                 DateTime time,
                                 long info_time,
                                 string Title,
                                 string url,
                                 double close,
                                 double hight,
                                 double low,
                                 double open,
                                 double max,
                                 double min,
                                 double preClose)
        {
            this.info_time = info_time;
            this.titile = Title;
            this.date_time = time;
            this.url = url;
            this.close = close;
            this.hight = hight;
            this.low = low;
            this.open = open;
            this.range_max = max;
            this.range_min = min;
            this.pre = preClose;
            // The percentage change is measured against the previous close. For example, close
            // 10.5 and preClose 10 give 5. A preClose of 0 produces an infinite or NaN result
            // under double division.
            this.percentage = (close - pre) / pre * 100;
            this.weight = Wight;
        }

        public object user_data { get; set; }
    }

    public class KXYDLabel : TextLabel
    {
        public KXYDLabel PreLabel;
        public KXYDLabel NextLabel;
        public kxyd_state kstate = kxyd_state.kxyd_end;
        public bool isNomal = true;

        public KXYDLabel(kxyd_state state)
        {
            this.kstate = state;
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        public void change_state(kxyd_state state, int zIndezx)
        {
            // Text is rebuilt only when the state actually changes. Tag must hold a
            // kxyd_series_point for the date and title to be read.
            if (state != this.kstate)
            {
                this.kstate = state;
                // The kxyd_pre state uses Gray7 for the title and Red2 behind the date. Every
                // other state uses Blue6 and Red4.
                string key = state == kxyd_state.kxyd_pre ? BrushKeys.Gray7 : BrushKeys.Blue6;
                kxyd_series_point series_data = Tag as kxyd_series_point;
                text.Inlines.Clear();
                var date = new Run(series_data.date_time.ToString(" MMdd "));
                date.SetForegroundKey(BrushKeys.Gray9);
                string r_key = state == kxyd_state.kxyd_pre ? BrushKeys.Red2 : BrushKeys.Red4;
                date.SetResourceReference(TextElement.BackgroundProperty, r_key);
                text.Inlines.Add(date);
                // Rebuilding switches alignment from the Center set in the constructor to Top.
                VerticalContentAlignment = VerticalAlignment.Top;

                var after = new Run(" " + series_data.titile);
                after.SetForegroundKey(key);
                text.Inlines.Add(after);
                Visibility = Visibility.Visible;
                this.SetForegroundKey(key);
            }
            // The z-index is applied on every call, even when the state is unchanged.
            Panel.SetZIndex(this, zIndezx);
        }
    }
}
