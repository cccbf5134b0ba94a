/*
 * Renders a chart title bar as a row of paired name and value text blocks and fills them from
 * quote replies. Assigning FieldConfigList rebuilds the row so that ListOfLabel holds one pair per
 * config in the same order, and every fill path depends on that index alignment. ApplyData sends
 * the field-keyed, name-keyed and positional parts of a reply to three fill methods.
 * ApplySingleData updates one positional label in place. ApplyOverLapData lazily adds collapsible
 * overlay groups inside the name blocks, starting at the first config whose field name contains
 * "name". It shows a group when its text arrives and wires a close button that removes that
 * group's overlaid security.
 */
using System;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using OverlappedControl = Weldalio.DataVisualization.Component.OverlappedControl;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class TitleBarConfig : UserControl
    {
        public enum titlebar_config_type { normal, main_candle };
        public titlebar_config_type _type = titlebar_config_type.normal;

        private Style m_style = new Style(typeof(Label));
        private Trigger tigger = new Trigger() { Property = Label.ContentProperty, Value = string.Empty };

        private Brush br;
        private BrushConverter con = new BrushConverter();

        /// <summary>
        /// These three maps are built together on the first ApplyOverLapData call and keyed by
        /// config index. Overlay panels are keyed by the first index of each three-entry group,
        /// text blocks by every index from the first group start on, and securities by group start
        /// once that group has shown non-empty text.
        /// </summary>
        private Dictionary<int, DockPanel> dic_index_to_overlap_panel;
        private Dictionary<int, TextBlock> dic_index_to_textblock;
        /// <summary>
        /// Holds the security passed as sec on the most recent non-empty group update; each close
        /// button passes it as the base security when removing an overlay.
        /// </summary>
        private Security cur_sec;
        private Dictionary<int, Security> dic_index_to_Security;

        //TitleBar
        private DockPanel dock_panel = new DockPanel() { Margin = new Thickness(8, 0, 0, 0) };

        /// <summary>
        /// Writing this field directly skips the rebuild in the FieldConfigList setter and leaves
        /// ListOfLabel sized for the previous list.
        /// </summary>
        public List<FieldConfig> _FieldConfigList;
        public List<FieldConfig> FieldConfigList
        {
            get { return _FieldConfigList; }
            set
            {
                // The old blocks leave both the panel and ListOfLabel before new ones are made, so
                // afterwards ListOfLabel[i] is exactly the pair for value[i].
                dock_panel.Children.Clear();
                ListOfLabel.Clear();
                _FieldConfigList = value;

                int i = 0;
                foreach (FieldConfig config in value)
                {
                    var name_status = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    if (config.DisplayName.Length != 0)
                    {
                        name_status.Text = config.DisplayName;
                    }
                    else
                    {
                        name_status.Text = string.Empty;
                    }

                    var value_status = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    // An empty ColorKey leaves both blocks on their inherited foreground; a
                    // non-empty one gives the name and the value the same colour.
                    if (config.ColorKey.Length != 0)
                    {
                        name_status.SetForegroundKey(config.ColorKey);
                        value_status.SetForegroundKey(config.ColorKey);
                    }

                    ListOfLabel.Add(new List<TextBlock> { name_status, value_status });

                    dock_panel.Children.Add(name_status);
                    dock_panel.Children.Add(value_status);

                    name_status.SetFontSizeKey(FontKeys.Smaller);
                    value_status.SetFontSizeKey(FontKeys.Smaller);

                    // The right margin of 8 separates one pair from the next; reset_label_margin
                    // sets it back to zero.
                    value_status.Margin = new Thickness(0, 0, 8, 0);
                    ++i;
                }
            }
        }

        public TitleBarConfig()
        {
            // The trigger sets Width to 0 on a Label whose Content equals the empty string; it is
            // held in m_style.
            tigger.Setters.Add(new Setter(WidthProperty, 0D));
            m_style.Triggers.Add(tigger);
            Content = dock_panel;
        }

        /// <summary>
        /// Entry i holds [name block, value block] for _FieldConfigList[i]. Every fill method
        /// addresses labels by this index, and ApplyOverLapData inserts its overlay panels into the
        /// [0] block.
        /// </summary>
        private List<List<TextBlock>> ListOfLabel = new List<List<TextBlock>>();

        /// <summary>
        /// Fills by QuoteField. The index i counts every config entry, so labels stay aligned even
        /// when a field is absent from the reply; any exception inside an entry is swallowed and i
        /// still advances for it.
        /// </summary>
        private void FillTopBarByFieldDataReply(Dictionary<QuoteField, FieldValue> FieldDataReply)
        {
            int i = -1;
            foreach (FieldConfig config in _FieldConfigList)
            {
                ++i;
                try
                {
                    // Configs built from a string name have a null Field, so they are left to the
                    // name-keyed and positional paths.
                    if (config.Field == null)
                    {
                        continue;
                    }
                    if (FieldDataReply.TryGetValue(config.Field, out FieldValue fv))
                    {
                        // A summary_value carries its own text, colour key and display name. The
                        // name block is collapsed when that display name is empty, so the value
                        // stands alone.
                        if (fv.value is summary_value)
                        {
                            summary_value cmc = fv.value as summary_value;
                            if (cmc.string_value != null)
                            {
                                ListOfLabel[i][1].Text = Languages.GetCurrentLanguageText(cmc.string_value);
                            }
                            if (cmc.foreground_resource_key.Length != 0)
                            {
                                ListOfLabel[i][1].SetForegroundKey(cmc.foreground_resource_key);
                            }
                            if (!string.IsNullOrEmpty(cmc.displayname))
                            {
                                ListOfLabel[i][0].Text = Languages.GetCurrentLanguageText(cmc.displayname);
                                ListOfLabel[i][0].Visibility = Visibility.Visible;
                            }
                            else
                            {
                                ListOfLabel[i][0].Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // Any other value is shown as its trimmed ToString, passed through the
                            // current-language lookup.
                            ListOfLabel[i][1].Text = Languages.GetCurrentLanguageText(fv.ToString().Trim());
                        }
                    }
                }
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Matches configs to entries by exact FieldName equality, scanning the whole list for each
        /// config, so the first entry with a given key wins. Configs without a name, or without a
        /// matching entry, keep their previous text. Text here is shown as received, with no
        /// language lookup.
        /// </summary>
        private void FillTopBarByListDataReply(List<KeyValuePair<string, FieldValue>> ListDataReply)
        {
            int i = -1;
            foreach (FieldConfig config in _FieldConfigList)
            {
                ++i;
                if (config.FieldName != null)
                {
                    foreach (KeyValuePair<string, FieldValue> pair in ListDataReply)
                    {
                        if (pair.Key.Equals(config.FieldName))
                        {
                            object obj = pair.Value.value;
                            if (obj is summary_value)
                            {
                                summary_value cmc = obj as summary_value;
                                // For a summary_value both blocks are overwritten, the name block
                                // even when displayname is empty; the colour changes only when a
                                // resource key is given.
                                ListOfLabel[i][1].Text = cmc.string_value;
                                if (cmc.foreground_resource_key.Length != 0)
                                {
                                    ListOfLabel[i][1].SetForegroundKey(cmc.foreground_resource_key);
                                }
                                ListOfLabel[i][0].Text = cmc.displayname;
                                break;
                            }
                            ListOfLabel[i][1].Text = obj.ToString();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills labels by position, ignoring names and fields: the j-th reply entry goes to the
        /// j-th label pair. Each entry's value is read as a summary_value.
        /// </summary>
        private void FillTopBarByNoIndexListDataReply(List<KeyValuePair<string, FieldValue>> NoIndexListDataReply)
        {
            // Setting Text on a TextBlock replaces its Inlines, so this drops the runs and arrows
            // added by the previous call. Without it they would pile up, since the loop below only
            // appends.
            clear_label_content();
            // The row is rebuilt through the FieldConfigList setter, with one blank config per
            // entry, when the reply has more entries than there are configs or the labels lag
            // behind the configs. Example: 3 configs and 5 entries give 5 blank configs and 5
            // label pairs, while 4 configs and 2 entries keep the row as it is.
            if (_FieldConfigList.Count < NoIndexListDataReply.Count || ListOfLabel.Count < _FieldConfigList.Count)
            {      //出现字更多的时候
                List<FieldConfig> ListMultiFieldConfig = new List<FieldConfig>();
                for (int i = 0; i < NoIndexListDataReply.Count; ++i)
                {
                    ListMultiFieldConfig.Add(new FieldConfig(string.Empty, string.Empty, "", true));
                }
                FieldConfigList = ListMultiFieldConfig;
            }

            int j = -1;
            var arColor = new SolidColorBrush(Colors.Red);
            foreach (FieldConfig config in _FieldConfigList)
            {
                ++j;

                // When there are more configs than entries, filling stops after the last entry.
                // Example: 4 configs and 2 entries fill pairs 0 and 1, then return at j = 2,
                // leaving pairs 2 and 3 blank.
                if (j > NoIndexListDataReply.Count - 1)
                {
                    return;
                }

                KeyValuePair<string, FieldValue> pair = NoIndexListDataReply[j];

                summary_value cmc = pair.Value.value as summary_value;

                // An empty diy_color_str colours the run through its resource key; otherwise the
                // string is treated as a colour that BrushConverter can parse.
                if (cmc.diy_color_str.Length == 0)
                {
                    var run = new Run(Languages.GetCurrentLanguageText(cmc.string_value));
                    run.SetForegroundKey(cmc.foreground_resource_key);
                    ListOfLabel[j][1].Inlines.Add(run);
                }
                else
                {
                    // A solid brush prints as #AARRGGBB, so the run inherits the block's colour
                    // only when diy_color_str matches in exactly that form. Any other string is
                    // converted and set on the run alone.
                    if (ListOfLabel[j][1].Foreground.ToString().Equals(cmc.diy_color_str))
                    {
                        ListOfLabel[j][1].Inlines.Add(new Run(Languages.GetCurrentLanguageText(cmc.string_value)));
                    }
                    else
                    {
                        br = (Brush)con.ConvertFromString(cmc.diy_color_str);
                        ListOfLabel[j][1].Inlines.Add(new Run(Languages.GetCurrentLanguageText(cmc.string_value)) { Foreground = br });
                    }
                }

                // An up or down mark appends a 6 by 10 arrow after the text, drawn with the rise
                // or fall brush, and turns ellipsis trimming off for that block.
                if (cmc.show_mark == SeriesMark.up)
                {
                    var path = Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
                    path.Height = 10;
                    path.Width = 6;
                    {
                        path.Margin = new Thickness(2, 0, 0, 0);
                    }
                    ListOfLabel[j][1].Inlines.Add(path);
                    ListOfLabel[j][1].TextTrimming = TextTrimming.None;
                }
                else if (cmc.show_mark == SeriesMark.down)
                {
                    var path = Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
                    path.Height = 10;
                    path.Width = 6;
                    {
                        path.Margin = new Thickness(2, 0, 0, 0);
                    }
                    ListOfLabel[j][1].Inlines.Add(path);
                    ListOfLabel[j][1].TextTrimming = TextTrimming.None;
                }
            }
        }

        /// <summary>
        /// Updates one value block in place: e.index picks the pair, and only the first list entry
        /// is read. An index outside the row is ignored; for example, index 5 on a three-pair row
        /// changes nothing.
        /// </summary>
        private void UpdateSingleDataTopBarByNoIndexList(TitleBarDataNotifyEventArgs e)
        {
            List<KeyValuePair<string, FieldValue>> NoIndexListDataReply = e.NoIndexListDataDic;
            int idx = e.index;

            if (idx < ListOfLabel.Count && idx >= 0)
            {
                KeyValuePair<string, FieldValue> pair = NoIndexListDataReply[0];
                summary_value cmc = pair.Value.value as summary_value;
                // Assigning Text also discards any arrow inlines that the positional fill added to
                // this block.
                ListOfLabel[idx][1].Text = cmc.string_value;
                if (cmc.diy_color_str.Length == 0)
                {
                    ListOfLabel[idx][1].SetForegroundKey(cmc.foreground_resource_key);
                    return;
                }
                // The custom colour is converted only when the block's current brush text differs,
                // so repeated updates with the same #AARRGGBB string keep the existing brush.
                bool isSamecolor = ListOfLabel[idx][1].Foreground.ToString().Equals(cmc.diy_color_str);
                if (!isSamecolor)
                {
                    br = (Brush)con.ConvertFromString(cmc.diy_color_str);
                    ListOfLabel[idx][1].Foreground = br;
                }
            }
        }

        public void ApplySingleData(object o, TitleBarDataNotifyEventArgs e)
        {
            _ = e.IndexListDataDic;
            _ = e.FieldDataDic;
            // Only the positional list drives a single update; the discards above read the other
            // two collections without using them.
            if (e.NoIndexListDataDic.Count != 0)
            {
                UpdateSingleDataTopBarByNoIndexList(e);
            }
        }

        /// <summary>
        /// 顶部栏填充数据
        /// </summary>
        public void ApplyData(object o, TitleBarDataNotifyEventArgs e)
        {
            var IndexListDataDic = e.IndexListDataDic;
            var FieldDataDic = e.FieldDataDic;
            var ListDataDic = e.NoIndexListDataDic;
            // The three parts are applied in this order, with the positional fill last. That fill
            // clears every label's text and may rebuild the row, so its entries take the place of
            // what the first two steps wrote.
            if (FieldDataDic.Count != 0)
            {
                this.FillTopBarByFieldDataReply(e.FieldDataDic);
            }
            if (IndexListDataDic.Count != 0)
            {
                this.FillTopBarByListDataReply(e.IndexListDataDic);
            }
            if (ListDataDic.Count != 0)
            {
                this.FillTopBarByNoIndexListDataReply(e.NoIndexListDataDic);
            }
        }

        /// <summary>
        /// Blanks both blocks of every pair. Because setting Text replaces Inlines, this also
        /// removes positional runs and arrow paths; configs, colours and visibility are kept.
        /// </summary>
        public void clear_label_content()
        {
            foreach (List<TextBlock> item in ListOfLabel)
            {
                item[0].Text = string.Empty;
                item[1].Text = string.Empty;
            }
        }

        /// <summary>
        /// Sets the margin of every block to zero, which removes the right gap of 8 that the setter
        /// puts after each value.
        /// </summary>
        public void reset_label_margin()
        {
            foreach (List<TextBlock> item in ListOfLabel)
            {
                foreach (TextBlock text in item)
                {
                    text.Margin = new Thickness(0);
                }
            }
        }

        /// <summary>
        /// The first call builds the overlay groups, and later calls only update their text. Each
        /// group is three consecutive configs wide and starts at the first config whose FieldName
        /// contains "name".
        /// </summary>
        public void ApplyOverLapData(object o, TitleBarDataNotifyEventArgs e, Security sec, int index, Security sel_sec)
        {
            if (dic_index_to_overlap_panel == null)
            {
                dic_index_to_overlap_panel = new Dictionary<int, DockPanel>();
                dic_index_to_textblock = new Dictionary<int, TextBlock>();
                dic_index_to_Security = new Dictionary<int, Security>();

                // x stops at the first config whose FieldName contains "name"; if there is no such
                // config, it ends at the last index. With TitleConfigStyle.main_trend, entries 0
                // to 2 have only a QuoteField, so x = 3.
                int x = -1;
                foreach (FieldConfig config in _FieldConfigList)
                {
                    ++x;
                    if (config.FieldName != null)
                    {
                        if (config.FieldName.IndexOf("name") >= 0)
                        {
                            break;
                        }
                    }
                }

                // Each pass uses three indexes, so main_trend's 12 configs give groups starting at
                // 3, 6 and 9. Each panel starts collapsed and sits inside the name block of its
                // group's first config.
                for (int ii = x; ii < _FieldConfigList.Count; )
                {
                    var over_lap_panel = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
                    over_lap_panel.SetBackgroundKey(BrushKeys.F3);
                    dic_index_to_overlap_panel[ii] = over_lap_panel;
                    ListOfLabel[ii][0].Inlines.Add(over_lap_panel);

                    var close_button = new TransparentButton
                    {
                        Padding = new Thickness(4, 0, 4, 0),
                        Margin = ThickNessHelper.zero,
                        Content = "x",
                        Background = System.Windows.Media.Brushes.Transparent,
                        Focusable = false,
                        FontSize = Theme.Fonts.Smallest,
                        BorderThickness = ThickNessHelper.zero,
                        VerticalAlignment = VerticalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    // The Tag records the group start, which is the key the close handler uses to
                    // find the overlaid security.
                    close_button.Tag = ii;

                    var name_status = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
                    dic_index_to_textblock[ii] = name_status;
                    ++ii;
                    var value_status = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
                    dic_index_to_textblock[ii] = value_status;
                    ++ii;
                    var value_status1 = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
                    dic_index_to_textblock[ii] = value_status1;
                    ++ii;

                    over_lap_panel.Children.Add(name_status);
                    over_lap_panel.Children.Add(value_status);
                    over_lap_panel.Children.Add(value_status1);
                    close_button.PreviewMouseLeftButtonDown +=
                        (sender, e1) =>
                        {
                            // Clicking close removes the security stored for this group from the
                            // overlay of cur_sec, first creating the shared overlap control if
                            // none exists. A group that never showed text has no stored security,
                            // so the click does nothing.
                            Security ss;
                            if (dic_index_to_Security.TryGetValue((int)close_button.Tag, out ss))
                            {
                                if (DrawLineTools_instance.instance.m_overlap_control == null)
                                {
                                    DrawLineTools_instance.instance.m_overlap_control = new OverlappedControl(true, cur_sec);
                                }
                                OverlappedControl.remove_one_security(cur_sec, ss);
                            }
                        };

                    over_lap_panel.Children.Add(close_button);
                }
            }
            // Entries are matched by FieldName as in the name-keyed fill, but the text goes to the
            // overlay blocks in dic_index_to_textblock, not to ListOfLabel.
            var dict_data = e.IndexListDataDic;
            if (dict_data.Count != 0)
            {
                int i = -1;
                foreach (FieldConfig config in _FieldConfigList)
                {
                    ++i;
                    if (config.FieldName != null)
                    {
                        foreach (KeyValuePair<string, FieldValue> pair in dict_data)
                        {
                            if (pair.Key.Equals(config.FieldName))
                            {
                                object obj = pair.Value.value;
                                if (obj is summary_value)
                                {
                                    summary_value smv = obj as summary_value;
                                    dic_index_to_textblock[i].Text = smv.string_value;

                                    if (smv.foreground_resource_key.Length != 0)
                                    {
                                        dic_index_to_textblock[i].SetForegroundKey(smv.foreground_resource_key);
                                    }
                                    dic_index_to_textblock[i].Text = smv.displayname;
                                }
                                else
                                {
                                    string text = obj.ToString();
                                    DockPanel dp = null;
                                    // Only a group start has a panel. Empty text there collapses
                                    // the group; non-empty text shows it and records sel_sec for
                                    // its close button and sec as the base security. Example: a
                                    // non-empty "name1" entry in main_trend hits i = 6, shows
                                    // panel 6 and stores sel_sec under key 6.
                                    if (dic_index_to_overlap_panel.TryGetValue(i, out dp))
                                    {
                                        if (string.IsNullOrEmpty(text))
                                        {
                                            dic_index_to_overlap_panel[i].Visibility = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            dic_index_to_overlap_panel[i].Visibility = Visibility.Visible;
                                            dic_index_to_Security[i] = sel_sec;
                                            cur_sec = sec;
                                        }
                                    }

                                    dic_index_to_textblock[i].Text = text;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
