/*
 * Renders a chart title bar as a row of label/value text-block pairs built from a field-config
 * list, and fills those pairs from quote data carried in TitleBarDataNotifyEventArgs. Setting
 * FieldConfigList rebuilds the dock panel and ListOfLabel so that position i of ListOfLabel
 * matches position i of _FieldConfigList; every fill method relies on that alignment, so the list
 * must be set before any Apply method runs. ApplyData dispatches to three fillers by which reply
 * collection is non-empty, ApplySingleData rewrites one pair in place, and ApplyOverLapData
 * builds, once, panels with close buttons for overlapped securities. Theme changes re-apply the
 * overlap panels' background key, and TitleConfigStyle supplies preset config lists.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Module.Charting
{
    public class TitleBarConfig : UserControl, System.Windows.IWeakEventListener
    {
        public enum titlebar_config_type
        {
            normal,
            main_candle,
        }
        private Style m_style = new Style(typeof(Label));
        /// <summary>
        /// Matches a Label whose Content equals the empty string; the constructor adds a Width 0
        /// setter so a label styled with m_style takes no width when empty.
        /// </summary>
        private Trigger tigger = new Trigger() { Property = ContentProperty, Value = string.Empty };

        /// <summary>
        /// Parses diy_color_str values into brushes; br keeps the last brush it produced.
        /// </summary>
        System.Windows.Media.BrushConverter con = new System.Windows.Media.BrushConverter();
        Brush br;

        /// <summary>
        /// The 8-unit left margin offsets the first pair; children are docked in add order, label
        /// then value for each config.
        /// </summary>
        DockPanel dock_panel = new DockPanel { Margin = new Thickness(8, 0, 0, 0) };
        /// <summary>
        /// Each inner list holds two blocks, index 0 the caption and index 1 the value, and the
        /// outer index equals the config position.
        /// </summary>
        List<List<TextBlock>> ListOfLabel = new List<List<TextBlock>>();

        public TitleBarConfig()
            : base()
        {
            tigger.Setters.Add(new Setter(WidthProperty, 0.0));

            m_style.Triggers.Add(tigger);
            Content = dock_panel;
            // Subscribes to colour changes of the current theme; notifications arrive in
            // ReceiveWeakEvent.
            Weldalio.Sdk.ThemeColorEventMananger.AddListener(Weldalio.UI.Theme.current, this);
        }
#region dealWeakEvent
        /// <summary>
        /// These three dictionaries are null until the first ApplyOverLapData call creates them
        /// together; keys are config positions.
        /// </summary>
        Dictionary<int, DockPanel> dic_index_to_overlap_panel;
        Dictionary<int, TextBlock> dic_index_to_textblock;
        /// <summary>
        /// Main security recorded with the last non-empty overlap name; the close buttons read it
        /// when clicked, not when created.
        /// </summary>
        private Security cur_sec;
        Dictionary<int, Security> dic_index_to_Security;

        /// <summary>
        /// Re-applies the container border brush key to each overlap panel so the panels take the
        /// new theme's brush; with no panels built yet nothing happens, and true reports the event
        /// handled.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, Object source, EventArgs arg)
        {
            if (dic_index_to_overlap_panel != null)
            {
                foreach (var kv in dic_index_to_overlap_panel)
                {
                    kv.Value.SetBackgroundKey("Brush.ContainerBorder");
                }
            }
            return true;
        }
      
        #endregion


        //将cell里面点转化成为上方的两个toplabel
        void FillTopBarByFieldDataReply(Dictionary<QuoteField, FieldValue> FieldDataReply)
        {
            // i counts every config, so it matches the ListOfLabel positions.
            int i = -1;
            foreach (FieldConfig fc in _FieldConfigList)
            {
                i++;
                if (fc.Field != null)
                {
                    FieldValue v;
                    // A field missing from the reply leaves its pair unchanged.
                    if (FieldDataReply.TryGetValue(fc.Field, out v))
                    {
                        if (v.value is summary_value)
                        {
                            var sv = v.value as summary_value;
                            // A null string_value keeps the previous text, while
                            // foreground_resource_key must be non-null because its Length is read.
                            if (sv.string_value != null) ListOfLabel[i][1].Text = sv.string_value;
                            if (sv.foreground_resource_key.Length > 0)
                            {
                                ListOfLabel[i][1].SetForegroundKey(sv.foreground_resource_key);
                            }
                            // The caption is shown only while displayname is non-empty and
                            // collapsed otherwise, so each update can hide or reveal it.
                            if (!string.IsNullOrEmpty(sv.displayname)) { ListOfLabel[i][0].Text = sv.displayname; ListOfLabel[i][0].Visibility = Visibility.Visible; }
                            else
                            {
                                ListOfLabel[i][0].Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // Non-summary values show their ToString with surrounding whitespace
                            // trimmed.
                            ListOfLabel[i][1].Text = v.ToString().Trim();
                        }
                    }
                }
            }
        }

        //设置上方topbar用
        void FillTopBarByListDataReply(List<KeyValuePair<string, FieldValue>> ListDataReply)
        {

            // Starts at -1 and increments before the null check, so i always matches the config
            // position.
            int i = -1;
            foreach (FieldConfig fc in _FieldConfigList)
            {
                i++;
                if (fc.FieldName != null)
                {
                    // Linear scan per config: the first reply entry whose key equals FieldName
                    // wins and break skips the rest, so work grows with configs times entries.
                    foreach (var item in ListDataReply)
                    {
                        if (item.Key.Equals(fc.FieldName))
                        {
                            var v = item.Value.value;
                            if (v is summary_value)
                            {
                                var sv = v as summary_value;
                                ListOfLabel[i][1].Text = sv.string_value;
                                if (sv.foreground_resource_key.Length > 0)
                                {
                                    ListOfLabel[i][1].SetForegroundKey(sv.foreground_resource_key);
                                }
                                // Unlike the field filler, the caption is overwritten even when
                                // displayname is empty, and its visibility is left as it was.
                                ListOfLabel[i][0].Text = sv.displayname;
                                break;

                            }
                            else
                            {
                                // This path does not trim, unlike the field filler.
                                ListOfLabel[i][1].Text = v.ToString();
                                break;
                            }

                        }
                    }
                }
            }
        }


        //设置下方
        void FillTopBarByNoIndexListDataReply(List<KeyValuePair<string, FieldValue>> NoIndexListDataReply)
        {
            // Resetting Text replaces the blocks' inlines, so the runs and arrows appended below
            // start from nothing on each call.
            clear_label_content();
            // When the reply has more entries than there are configs, the layout is rebuilt
            // through the FieldConfigList setter with one blank config per entry; e.g. 4 configs
            // and 6 entries give 6 new pairs, while fewer entries keep the current layout.
            if (_FieldConfigList.Count < NoIndexListDataReply.Count)
            {
                List<FieldConfig> tmp = new List<FieldConfig>();
                for (int i = 0; i < NoIndexListDataReply.Count; i++)
                {
                    tmp.Add(new FieldConfig(string.Empty, string.Empty, "", true));
                }
                FieldConfigList = tmp;
            }
            int index2 = -1;
            //index : TextBlock  FieldConfig
            foreach (FieldConfig item in _FieldConfigList)
            {
                index2++;
                // Stops once configs outnumber entries; e.g. 5 configs and 3 entries fill
                // positions 0 to 2 and leave 3 and 4 cleared.
                if (index2 > NoIndexListDataReply.Count - 1)// index超程序的bug
                    return;

                KeyValuePair<string, FieldValue> subitem = NoIndexListDataReply[index2];
                // Each entry's value has to be a summary_value; any other type leaves v null and
                // the next line throws.
                summary_value v = subitem.Value.value as summary_value;
                // An empty diy_color_str takes colour from the theme resource key; otherwise the
                // string is parsed into a brush, unless it already equals the block's current
                // foreground text, in which case the run inherits that foreground.
                if (v.diy_color_str.Length == 0)
                {
                    Run run = new System.Windows.Documents.Run(v.string_value);
                    run.SetForegroundKey(v.foreground_resource_key);
                    ListOfLabel[index2][1].Inlines.Add(run);
                }
                else
                {
                    // A SolidColorBrush prints as its #AARRGGBB colour, so a colour string written
                    // in another form never matches and is converted on every call.
                    if (ListOfLabel[index2][1].Foreground.ToString().Equals(v.diy_color_str))
                    {
                        ListOfLabel[index2][1].Inlines.Add(new Run(v.string_value));
                    }
                    else
                    {
                        br = (Brush)con.ConvertFromString(v.diy_color_str);
                        ListOfLabel[index2][1].Inlines.Add(new Run(v.string_value) { Foreground = br });

                    }
                }



                //显示上涨下跌的小箭头
                if (v.show_mark == SeriesMark.rise)
                {
                    // Rise and fall marks append a 6 by 10 arrow after the value; trimming is
                    // turned off so the arrow is not cut off with an ellipsis, and flat or noset
                    // add nothing.
                    Path shape_to_add = Theme.MakePath("DrawingGroup.TitleBarUpArrowRise", "Brush.Rise");
                    shape_to_add.Height = 10;
                    shape_to_add.Width = 6;
                    shape_to_add.Margin = new Thickness(2, 0, 0, 0);
                    ListOfLabel[index2][1].Inlines.Add(shape_to_add);
                    ListOfLabel[index2][1].TextTrimming = TextTrimming.None;
                }
                else if (v.show_mark == SeriesMark.fall)
                {
                    Path shape_to_add = Theme.MakePath("DrawingGroup.TitleBarDownArrowGreen", "Brush.Fall");
                    shape_to_add.Height = 10;
                    shape_to_add.Width = 6;
                    shape_to_add.Margin = new Thickness(2, 0, 0, 0);
                    ListOfLabel[index2][1].Inlines.Add(shape_to_add);
                    ListOfLabel[index2][1].TextTrimming = TextTrimming.None;
                }
            }
        }


        //仅仅更新一条数据

        void UpdateSingleDataTopBarByNoIndexList(TitleBarDataNotifyEventArgs e)
        {
            List<KeyValuePair<string, FieldValue>> NoIndexListDataReply = e.NoIndexListDataDic;
            int index = e.index;
            // An index outside ListOfLabel is ignored; only the first reply entry is read, as the
            // value for position e.index.
            if (index < ListOfLabel.Count && index >= 0)
            {
                KeyValuePair<string, FieldValue> subitem = NoIndexListDataReply[0];

                summary_value v = subitem.Value.value as summary_value;

                // Assigning Text replaces any runs and arrows added by the full fill.
                ListOfLabel[index][1].Text = v.string_value;
                if (v.diy_color_str.Length == 0)
                {
                    ListOfLabel[index][1].SetForegroundKey(v.foreground_resource_key);
                }
                else
                {
                    // The brush is replaced only when the colour string differs from the current
                    // foreground's text.
                    if (!ListOfLabel[index][1].Foreground.ToString().Equals(v.diy_color_str))
                    {

                        br = (Brush)con.ConvertFromString(v.diy_color_str);
                        ListOfLabel[index][1].Foreground = br;
                    }
                }


            }
        }




        public void ApplySingleData(Object o, TitleBarDataNotifyEventArgs e)
        {

            List<KeyValuePair<string, FieldValue>> ListDataReply = e.IndexListDataDic;
            Dictionary<QuoteField, FieldValue> FieldDataReply = e.FieldDataDic;
            List<KeyValuePair<string, FieldValue>> NoIndexListDataReply = e.NoIndexListDataDic;

            // Only a non-empty no-index list triggers an update; otherwise the bar is left as it
            // is.
            if (NoIndexListDataReply.Count != 0)
                UpdateSingleDataTopBarByNoIndexList(e);

        }



        public void ApplyData(Object o, TitleBarDataNotifyEventArgs e)
        {
            List<KeyValuePair<string, FieldValue>> ListDataReply = e.IndexListDataDic;
            Dictionary<QuoteField, FieldValue> FieldDataReply = e.FieldDataDic;
            List<KeyValuePair<string, FieldValue>> NoIndexListDataReply = e.NoIndexListDataDic;

            // The fillers run in this order, each only for a non-empty collection, and all three
            // collections must be non-null; the no-index filler clears every text first, so when
            // it runs it wipes what the first two wrote.
            if (FieldDataReply.Count != 0)
                FillTopBarByFieldDataReply(FieldDataReply);
            if (ListDataReply.Count != 0)
                FillTopBarByListDataReply(ListDataReply);
            if (NoIndexListDataReply.Count != 0)
                FillTopBarByNoIndexListDataReply(NoIndexListDataReply);
        }
      
     
        public void ApplyOverLapData(Object o, TitleBarDataNotifyEventArgs e, Security sec, int index, Security sel_sec)
        {

            // The overlap panels are built once, from the config list current at the first call;
            // later calls only update their text.
            if (dic_index_to_overlap_panel == null)
            {
                dic_index_to_overlap_panel = new Dictionary<int, DockPanel>();
                dic_index_to_textblock = new Dictionary<int, TextBlock>();
                dic_index_to_Security = new Dictionary<int, Security>();


                // i stops at the first config whose FieldName contains "name", or at Count - 1
                // when none matches.
                int i = -1;
                foreach (FieldConfig fc in _FieldConfigList)
                {
                    i++;
                    if (fc.FieldName != null && fc.FieldName.IndexOf("name") >= 0)
                        break;
                }


                // From that position configs are taken in trios of name, latest and rise
                // percentage, each trio getting one panel with three text blocks and a close
                // button, and k advances inside the body; e.g. with the name at 4 and 13 configs,
                // panels start at 4, 7 and 10. A remainder that is not a multiple of three adds
                // textblock keys past the last config.
                for (int k = i; k < _FieldConfigList.Count;)
                {

                    DockPanel d_p = new DockPanel() { Background = Theme.ResourceBrush("Brush.ContainerBorder"), Height = 12, VerticalAlignment = System.Windows.VerticalAlignment.Top, };
                    dic_index_to_overlap_panel[k] = d_p;
                    // The panel goes in as an inline of the caption block at the trio's first
                    // position, so it sits inside the title bar row.
                    ListOfLabel[k][0].Inlines.Add(d_p);

                    Button close_button = new Button() { Padding = new Thickness(0), Margin = new Thickness(0), Content = "x", Background = Brushes.Transparent, Focusable = false, FontSize = 9 };
                    close_button.BorderThickness = new Thickness(0);
                    // Tag holds the trio's first position, the key used in dic_index_to_Security
                    // when the button is pressed.
                    close_button.Tag = k;
                    TextBlock security_name = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0) };
                    dic_index_to_textblock[k] = security_name;
                    k++;
                    TextBlock latest = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0) };
                    dic_index_to_textblock[k] = latest;
                    k++;
                    TextBlock rise_percentage = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0) };
                    dic_index_to_textblock[k] = rise_percentage;
                    k++;
                    d_p.Children.Add(security_name); d_p.Children.Add(latest); d_p.Children.Add(rise_percentage);
                    // Removes the security stored for this trio from cur_sec's overlap, creating
                    // the shared overlap control on first use; with no security recorded for the
                    // trio the click does nothing.
                    close_button.PreviewMouseLeftButtonDown += (sender, e1) =>
                        {
                            Security s;
                            if (dic_index_to_Security.TryGetValue((int)close_button.Tag, out s))
                            {
                                if (DrawLineTools_instance.instance.m_overlap_control == null)
                                {
                                    DrawLineTools_instance.instance.m_overlap_control = new Weldalio.Sdk.Controls.OverlappedControl(true, cur_sec);
                                }
                                DrawLineTools_instance.instance.m_overlap_control.remove_one_security(cur_sec, s);
                            }
                        };
                    d_p.Children.Add(close_button);
                }




            }



            // Text goes to the overlap text blocks, not ListOfLabel, so every config position
            // matched here must be a key of dic_index_to_textblock.
            List<KeyValuePair<string, FieldValue>> ListDataReply = e.IndexListDataDic;
            if (ListDataReply.Count != 0)
            {
                int i = -1;
                foreach (FieldConfig fc in _FieldConfigList)
                {
                    i++;
                    if (fc.FieldName != null)
                    {
                        foreach (var item in ListDataReply)
                        {
                            if (item.Key.Equals(fc.FieldName))
                            {
                                var v = item.Value.value;
                                if (v is summary_value)
                                {
                                    var sv = v as summary_value;

                                    // The display name, if any, is shown in front of string_value.
                                    dic_index_to_textblock[i].Text = sv.string_value;
                                    if (sv.foreground_resource_key.Length > 0)
                                    {
                                        dic_index_to_textblock[i].SetForegroundKey(sv.foreground_resource_key);
                                    }
                                    dic_index_to_textblock[i].Text = sv.displayname + sv.string_value;
                                }
                                else
                                {
                                    // A non-summary value is taken as a security name; at a trio's
                                    // first position an empty name collapses the whole panel, and
                                    // a non-empty one shows it, stores sel_sec for its close
                                    // button and records sec as cur_sec.
                                    string security_name = v.ToString();
                                    DockPanel d_p = null;
                                    if (dic_index_to_overlap_panel.TryGetValue(i, out d_p))
                                    {
                                        if (string.IsNullOrEmpty(security_name))
                                        {
                                            dic_index_to_overlap_panel[i].Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            dic_index_to_overlap_panel[i].Visibility = System.Windows.Visibility.Visible;
                                            dic_index_to_Security[i] = sel_sec;
                                            cur_sec = sec;
                                        }
                                    }
                                    dic_index_to_textblock[i].Text = security_name;



                                }
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Clears both halves of every pair but keeps visibility, margins and colours.
        /// </summary>
        public void clear_label_content()
        {
            foreach (List<TextBlock> sublist in ListOfLabel)
            {
                sublist[0].Text = string.Empty;
                sublist[1].Text = string.Empty;
            }
        }

        /// <summary>
        /// Zeroes every caption and value margin, dropping the 8-unit gap the FieldConfigList
        /// setter puts after each value.
        /// </summary>
        public void reset_label_margin()
        {
            foreach (List<TextBlock> sublist in ListOfLabel)
            {
                foreach (var item in sublist)
                {
                    item.Margin = new Thickness(0);
                }
            }
        }

        public titlebar_config_type _type;

        /// <summary>
        /// The fill methods iterate this list; assign through FieldConfigList so the label pairs
        /// are rebuilt to match it.
        /// </summary>
        public List<FieldConfig> _FieldConfigList;
        public List<FieldConfig> FieldConfigList
        {


            get
            {
                return new List<FieldConfig>();
            }

            set
            {

                // Clearing both the panel children and ListOfLabel before rebuilding keeps
                // ListOfLabel position i equal to position i of the new list.
                dock_panel.Children.Clear();
                ListOfLabel.Clear();

                _FieldConfigList = value;

                int i = 0;
                foreach (FieldConfig item in value)
                {

                    TextBlock label_kv = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
                    // DisplayName and ColorKey must be non-null because their Length is read.
                    if (item.DisplayName.Length > 0)
                    {

                        label_kv.Text = item.DisplayName;

                    }
                    else
                    {

                        label_kv.Text = string.Empty;
                    }
                    TextBlock value_kv = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
                    // With an empty ColorKey both blocks inherit their foreground; otherwise
                    // caption and value share the config's colour resource.
                    if (item.ColorKey.Length > 0)
                    {
                        label_kv.SetForegroundKey(item.ColorKey);
                        value_kv.SetForegroundKey(item.ColorKey);
                    }





                    this.ListOfLabel.Add(new List<TextBlock> { label_kv, value_kv });


                    dock_panel.Children.Add(label_kv);
                    dock_panel.Children.Add(value_kv);

                    // Font size comes from a resource key, so both blocks follow theme changes.
                    label_kv.SetFontSizeKey("FontSize.Smallest");
                    value_kv.SetFontSizeKey("FontSize.Smallest");

                    // The right gap of 8 separates one pair from the next, while the caption sits
                    // flush against its value.
                    value_kv.Margin = new Thickness(0, 0, 8, 0);

                    i++;
                }
            }
        }

    }
    /// <summary>
    /// Preset config lists; they are shared static instances and the FieldConfigList setter stores
    /// the list reference itself, not a copy.
    /// </summary>
    public static class TitleConfigStyle
    {
        public static List<FieldConfig> normal_trend = new List<FieldConfig> { 
            new FieldConfig(QuoteFields.security_name,"", "Brush.SecurityName",true),
            new FieldConfig(QuoteFields.full_code,"", "Brush.SecurityName",true),
            new FieldConfig(QuoteFields.latest,"最新","Brush.TrendLine",true), 
            new FieldConfig(QuoteFields.average_price,"均价","Data.ave_line",true)
            };
        /// <summary>
        /// The last nine entries are three name, latest and rise_percentage trios with suffix 0 to
        /// 2, the layout ApplyOverLapData walks, each trio sharing one overlap brush key.
        /// </summary>
        public static List<FieldConfig> main_trend = new List<FieldConfig> { 
            new FieldConfig(QuoteFields.security_name,"", "Brush.SecurityName",true),
            new FieldConfig(QuoteFields.full_code,"", "Brush.SecurityName",true),
            new FieldConfig(QuoteFields.latest,"最新", "Brush.TrendLine",true), 
            new FieldConfig(QuoteFields.average_price,"均价", "Data.ave_line",true), 
           new FieldConfig("name0",string.Empty,"Brush.OverLap.1",true), 
            new FieldConfig("latest0",string.Empty,"Brush.OverLap.1",true), 
            new FieldConfig("rise_percentage0",string.Empty,"Brush.OverLap.1",true), 
            new FieldConfig("name1",string.Empty,"Brush.OverLap.2",true), 
            new FieldConfig("latest1",string.Empty,"Brush.OverLap.2",true), 
            new FieldConfig("rise_percentage1",string.Empty,"Brush.OverLap.2",true), 
            new FieldConfig("name2",string.Empty,"Brush.OverLap.3",true), 
            new FieldConfig("latest2",string.Empty,"Brush.OverLap.3",true), 
            new FieldConfig("rise_percentage2",string.Empty,"Brush.OverLap.3",true),
        
        };
        public static List<FieldConfig> mulit_trend = new List<FieldConfig> { 
            new FieldConfig(QuoteFields.zero,"", "Brush.Text",true),
            new FieldConfig(QuoteFields.security_name,"", "Brush.SecurityName",true),
            new FieldConfig(QuoteFields.latest,"","",true), 
            new FieldConfig(QuoteFields.rise_percentage,"", "",true),
            new FieldConfig(QuoteFields.transaction_volume,"","",true)};
        public static List<FieldConfig> mulit_canlde = new List<FieldConfig> { 
            new FieldConfig(QuoteFields.zero,"", "Brush.Text",true),
            new FieldConfig(QuoteFields.security_name,"", "Brush.SecurityName",true),
            new FieldConfig(QuoteFields.close,"","",true), 
            new FieldConfig(QuoteFields.rise_percentage,"", "",true),
            new FieldConfig(QuoteFields.transaction_volume,"","",true)};
        /// <summary>
        /// Four blank configs give four empty pairs for the no-index filler; a reply with more
        /// entries grows the layout.
        /// </summary>
        public static List<FieldConfig> index = new List<FieldConfig> { 
            new FieldConfig(string.Empty,string.Empty,"",true),
               new FieldConfig(string.Empty,string.Empty,"",true),
               new FieldConfig(string.Empty,string.Empty,"",true),
               new FieldConfig(string.Empty,string.Empty,"",true)
        };
        /// <summary>
        /// One blank config; any longer no-index reply rebuilds the layout to the reply's size.
        /// </summary>
        public static List<FieldConfig> main_candle = new List<FieldConfig> { 
            new FieldConfig(string.Empty,string.Empty,"",true),
   
        };
    }

}
