/*
 * Builds a small bordered bubble that shows a chunk string split into its text and its count. The
 * constructor parses a string of the form "text(n)" with getChunkInfoByString and shortens the
 * text with get_fixed_string, adding the full text as a tooltip when it was cut. It shows the
 * count in txt_count through set_num, which callers can call again to change the number. The
 * border comes from StrategyChunkInfo.make_bubble, so these bubbles share that control's style.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Module.TorteLio
{
    public class SomethingItem:UserControl
    {
        int count = 0;
        private string  get_fixed_string(string text,out bool is_over) 
        {
            // A text of 19 or more characters keeps its first 19 with trailing spaces trimmed,
            // plus "…". A 25-character text becomes at most 19 characters plus "…", and is_over
            // tells the caller to add a tooltip. A text of exactly 19 characters also gets "…"
            // even though nothing was removed.
            if (text.Length >= 19)
            {
                is_over = true;
                StringBuilder strbuilder = new StringBuilder(text.Substring(0, 19).TrimEnd());
                return strbuilder.Append("…").ToString();
            }
            else
            {
                is_over = false;
                return text;
            }
        }
        public chunkInfo chunk
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as a field so set_num can rewrite the number after the bubble is built.
        /// </summary>
        TextBlock txt_count = new TextBlock();
        public SomethingItem(string chunkString) 
        {
            this.Padding = new Thickness(0);
            // Must come first, because the following lines read chunk.Text and chunk.Count.
            this.chunk = getChunkInfoByString(chunkString);
            Border border = StrategyChunkInfo.make_bubble();
            bool  is_over = false;
            TextBlock text = new TextBlock() { Text = get_fixed_string(chunk.Text,out is_over)  };
            if (is_over)
            {
                text.ToolTip = chunk.Text;
            }
            TextBlock blockContent = new TextBlock();
            blockContent.Inlines.Add(text);
            blockContent.Padding = new Thickness(8, 5, 8, 5);
            set_num(chunk.Count);
            this.txt_count.SetForegroundKey("Brush.Rise");
            blockContent.Inlines.Add("(");
            blockContent.Inlines.Add(this.txt_count);
            blockContent.Inlines.Add(")");
            border.Child = blockContent;
            border.VerticalAlignment = VerticalAlignment.Center;
            this.Content = border;
        }

        public void set_num(int count) 
        {
            // The number is followed by the unit suffix, so 12 shows as "12个".
            string txt = count + "个";
            this.txt_count.Text = txt;
        }
        private chunkInfo getChunkInfoByString(string chunkstr)
        {
            string text = string.Empty;
            chunkInfo chunk = new chunkInfo();
            int count = 0;
            try
            {
                // Splitting at the last "(" keeps earlier parentheses in the text. For example,
                // "A(B)(7)" gives the text "A(B)", and the count is read from "7".
                int index = chunkstr.LastIndexOf("(");

                text = chunkstr.Substring(0, index);
             
                // Takes the characters between "(" and the final character, which is dropped as
                // the closing bracket.
                count = int.Parse(chunkstr.Substring(index + 1, chunkstr.Length - index - 2));
            }
            catch (Exception)
			{

			}
            // With no "(", LastIndexOf gives -1, Substring throws, and both the text and the count
            // stay empty or zero. If only the number fails to parse, the text is kept and the
            // count is 0.
            chunk.Count = count;
            chunk.Text = text;
            return chunk;
        }
    }



    /// <summary>
    /// Plain holder filled by getChunkInfoByString, which leaves Id at its default.
    /// </summary>
    public class chunkInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 命中股票的数量
        /// </summary>
        public int Count { get; set; }
    }
}
