/*
 * Draws a list of text labels through a single RankPanelTextSeries, which the panel hosts as its
 * only visual and logical child. Callers edit labels by index through setter methods, which set
 * isContentChanged only when a stored value really differs; clear_data trims the list. Plot passes
 * every label, the text alignment and the panel's full size to the series and resets the flag. It
 * also runs on every size change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.EventAggragetor;

namespace Weldalio.Widgets
{
    public class RankPanel : Panel
    {
        public RankPanelTextSeries _series { get; set; }
        public TextAlignment SeiresTextAlignment = TextAlignment.Right; 
        public RankPanel()
        {
            _series = new RankPanelTextSeries();

            // Draws text pixel-aligned and without anti-aliasing.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);

            AddVisualChild(_series);
            AddLogicalChild(_series);
            SizeChanged += RankPanel_SizeChanged;
        }

        private void RankPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Plot();
        }

        /// <summary>
        /// Must agree with GetVisualChild: the series is the only visual child, at index 0.
        /// </summary>
        protected override int VisualChildrenCount 
        {
            get { return 1;}
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0 && index < 1)
            {
                return _series;
            }
            return null;
        }

        /// <summary>
        /// Redraws regardless of isContentChanged; the flag is cleared only here, so callers may
        /// check it to skip redundant draws.
        /// </summary>
        public void Plot()
        {
            _series.plot(labels1,SeiresTextAlignment,new Rect(0,0,ActualWidth,ActualHeight));
            isContentChanged = false;
        }

        private List<RankPanelItem> labels1 { get; set; } = new List<RankPanelItem>();
        /// <summary>
        /// An index at or past Count appends one new item at the end, not at that index, so indices
        /// stay aligned only when labels are filled in order from 0. Example: with 2 labels, index
        /// 5 adds the item at position 2.
        /// </summary>
        public void SetData(int index, String value, String BrushKey, String backBrushKey,Dock dockType = Dock.Left)
        {
            RankPanelItem obj;
            if (index < labels1.Count)
            {
                obj = labels1[index];
            }
            else
            {
                obj = new RankPanelItem();
                labels1.Add(obj);
            }

            if (value != obj.Value || BrushKey != obj.ForegroudKey || obj.BackgroudKey != backBrushKey)
            {
                obj.Value = value;
                obj.ForegroudKey = BrushKey;
                obj.BackgroudKey = backBrushKey;
                obj.DockType = dockType;
                this.isContentChanged = true;
            }
        }
        
        public void SetContentKey(int index,String Key, String BrushKey)
        {
            RankPanelItem obj;
            if (index < labels1.Count)
            {
                obj = labels1[index];
            }
            else
            {
                obj = new RankPanelItem();
                labels1.Add(obj);
            }

            if (Key != obj.ContentKey || BrushKey != obj.ForegroudKey )
            {
                obj.ContentKey = Key;
                obj.ForegroudKey = BrushKey;
                this.isContentChanged = true;
            }
        }

        /// <summary>
        /// Unlike SetData, an index beyond the list is ignored instead of growing it; SetLabelWidth
        /// behaves the same way.
        /// </summary>
        public void SetFontSize(int index, String key)
        {
            if (index < labels1.Count)
            {
                RankPanelItem obj = labels1[index];
                if (obj.FontSize != key)
                {
                    obj.FontSize = key;
                    isContentChanged = true;
                }
            }
        }

        public void SetLabelWidth(int index,double width)
        {
            if (index < labels1.Count)
            {
                RankPanelItem obj = labels1[index];
                if(obj.Width != width)
                {
                    obj.Width = width;
                    isContentChanged = true;
                }
            } 
        }

        /// <summary>
        /// begin 0 empties the list; otherwise items from begin onward are removed, so 5 labels
        /// with begin 3 keep indices 0 to 2. The flag is set even when nothing was removed.
        /// </summary>
        public void clear_data(int begin)
        {
            if (begin == 0)
            {
                labels1.Clear();
            }
            else
            {
                if (begin < labels1.Count)
                {
                    labels1.RemoveRange(begin, labels1.Count - begin);
                }
            }
            isContentChanged = true;
        }

        /// <summary>
        /// Returns the live list, so edits made through it bypass isContentChanged.
        /// </summary>
        public List<RankPanelItem> Getlabels()
        {
            return labels1;
        }

        /// <summary>
        /// Replaces the list without setting isContentChanged; call Plot to show it.
        /// </summary>
        public void Setlabels(List<RankPanelItem> value)
        {
            labels1 = value;
        }

        public bool isContentChanged { get; set; }
        public static double LabelDefaultWidth { get; set; } = 55;

    }

    public class RankPanelItem
    {
        public String Value { get; set; }

        public String ContentKey { get; set; }

        public String ForegroudKey { get; set; }

        public String BackgroudKey { get; set; }

        public Dock DockType { get; set; } 

        /// <summary>
        /// NaN until SetLabelWidth assigns a width.
        /// </summary>
        public Double Width { get; set; } = double.NaN;

        public String FontSize { get; set; } = Weldalio.UI.FontKeys.Normal;
    }
}
