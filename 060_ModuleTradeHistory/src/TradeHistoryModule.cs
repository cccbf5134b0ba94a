/*
 * Registers two trade-history modules with MEF and defines the data holders, WPF value converters
 * and host widget that the layouts use. Each module returns a different layout from CreateWidget.
 * The converters turn item_data_value or RowValue objects into text, images, brushes or thickness
 * by looking up resources by key through SourceHelper.Current. TradeHistoryWidget keeps its
 * layouts in a WidgetLayoutSlider and sends security, mode and data-feed calls to the slider's
 * selected WidgetLayout, so those members need SelectedItem to hold one.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;


namespace Module.TradeHistory
{
    /// <summary>
    /// The Export attribute lets the MEF container find this class as a ViewableModule, with no
    /// explicit registration.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class TradeHistoryModule : ViewableModule
    {
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.TradingHistory;
            }
        }
        public override Widget CreateWidget()
        {
            return new DefaultLayout(this);
        }
    }

    [Export(typeof(ViewableModule))]
    public class IndexFutrueTradeHistoryModule : ViewableModule
    {
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.IndexFutrueTradingHistory;
            }
        }
        /// <summary>
        /// Unlike TradeHistoryModule, this builds an IndexFuturesLayout, passing the module as its
        /// parent.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new IndexFuturesLayout(this);
        }
    }


    /// <summary>
    /// Pairs the display text with the key of its foreground brush. ToString gives the text, so a
    /// null m_value makes ToString throw.
    /// </summary>
    public class item_data_value
    {
        public string m_value;
        public string foreground_key;
        public item_data_value(string value, string brushkey)
        {
            m_value = value;
            foreground_key = brushkey;
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    public class transaction_color_convert : IValueConverter 
    {
        public int type_id;

        #region IValueConverter 成员

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Any value that is not an item_data_value, null included, becomes a transparent brush.
        /// Otherwise the brush is looked up by foreground_key.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            item_data_value data = value as item_data_value;
            if (data == null)
            {
                return Brushes.Transparent;
            }
            else
            {
                return SourceHelper.Current.InquireBrush(data.foreground_key);
            }
        }
        #endregion
    }

    public class RowValue
    {
        public string m_value;
        public string mark_key;
        public string foreground_key;
        public Thickness thickness;
        public string time;
        public WidgetMode mode;
        public RowValue(string value, string _time, string markkey, Thickness ness,string brushkey)
        {
            m_value = value;
            time = _time;
            mark_key = markkey;
            thickness = ness;
            foreground_key = brushkey;
        }

        /// <summary>
        /// Returns time, not m_value, so anything that relies on ToString shows the time column.
        /// </summary>
        public override string ToString()
        {
            return time.ToString();
        }

    }

    public class Count_Convert : IValueConverter
    {
        public long _id;
        #region IValueConverter 成员

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// _id picks the field to return: 1 gives the text, 2 gives the image for mark_key, 3 gives
        /// the brush for foreground_key and 4 gives time. Any other value gives thickness; for
        /// example, an unset _id of 0 returns the Thickness.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RowValue item = value as RowValue; 
            // A non-RowValue input returns an empty string whatever _id is, even where a brush or
            // image is expected.
            if (item == null)
            {
                return "";
            }
            if (_id == (long)1)
            {
                return item.m_value;//Text
            }
            else if (_id == (long)2)
            {// Source 
                return SourceHelper.Current.GetDrawingImage(item.mark_key);
            }
            else if (_id == (long)3)
            { //	Foreground
                return SourceHelper.Current.InquireBrush(item.foreground_key);
            }
            else if (_id == (long)4)
            {
                return item.time;
            }
            else
            {
                return item.thickness;
            }
        }
        #endregion
    }

    public class row_item_data
    {
        public string time { set; get; }
        public double latest { set; get; }
        public double volclass { set; get; }
        public double latest_transaction_volume { set; get; }
        public double position_increase { set; get; }
        public double transaction_count { set; get; }

        /// <summary>
        /// IsBad only stores and returns this field; setting it raises no change notification.
        /// </summary>
        private bool _Isbad;
        public bool IsBad
        {
            get
            {
                return _Isbad;
            }
            set
            {
                _Isbad = value;
            }
        }
    }

    public class column_config
    {
        public string name { set; get; }
        public int width { set; get; }
    }

    public class TradeHistoryWidget : Widget, IHeaderSet, ISecuritySettable, IWidgetModeSetable
    {
        /// <summary>
        /// Starting from BadSecurity means the first real security fails the equality check below
        /// and gets applied.
        /// </summary>
        private Security _security = Security.BadSecurity;
        public readonly WidgetLayoutSlider LayoutSlider = new WidgetLayoutSlider();
        public TradeHistoryWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        /// <summary>
        /// The returned layout is an outer wrapper whose content is the slider. The single empty
        /// WidgetLayout added to the slider is the one later reached through SelectedItem.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            var tmp = new WidgetLayout();
            LayoutSlider.Items.Add(new WidgetLayout());
            tmp.Content = LayoutSlider;
            return tmp;
        }


        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get
            {
                return _security;
            }

            set
            {
                WidgetLayout layout = LayoutSlider.SelectedItem as WidgetLayout;
                // The widget becomes visible on every assignment, even when the same security is
                // set again and nothing else happens.
                this.Visibility = System.Windows.Visibility.Visible;
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // The old feed is stopped before the new security is stored on the selected
                // layout. An unchanged security returns above, so its feed keeps running.
                layout.stop_data_service();
                layout = (WidgetLayout)LayoutSlider.SelectedItem;
                layout.current_security = value;
                // Only DefaultLayout content also gets the security; other content relies on
                // current_security alone.
                if (layout.Content is DefaultLayout)
                {
                    (layout.Content as DefaultLayout).security = value;
                }
            }
        }

        public WidgetMode mode
        {
            get
            {
                // Mode is not stored here; both accessors pass it through to the selected layout's
                // content as IWidgetModeSetable.
                return ((LayoutSlider.SelectedItem as WidgetLayout).Content as IWidgetModeSetable).mode;
            }
            set
            {
                ((LayoutSlider.SelectedItem as WidgetLayout).Content as IWidgetModeSetable).mode = value;
            }
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
            (LayoutSlider.SelectedItem as WidgetLayout).stop_data_service();
        }

        /// <summary>
        /// Only two-character market codes are checked, and only when the current security is
        /// neither null nor bad. A restart happens only if the code starts at index 1 of the
        /// market's string. For example, with market "AB", a string "xAB" matches, while "ABx"
        /// (index 0) does not.
        /// </summary>
        public override void MarketChanged(string market)
        {
            Security sec = (LayoutSlider.SelectedItem as WidgetLayout).current_security; ;
            if (market.Length == 2 && !Security.IsNullOrBad(sec))
            {
                if (sec.Market.ToString().IndexOf(market) == 1)
                {
                    this.RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// Left empty; no header is shown when IHeaderSet asks for one.
        /// </summary>
        public void ShowHeader()
        {
        }
    }

    public enum BigMode
    { 
        Common,
        Filter
    }

    public enum KeyAction
    {
        KeyDown,
        KeyUp,
        PageDown,
        PageUp,
        Filter,
        Subscribe,
        None
    }
}
