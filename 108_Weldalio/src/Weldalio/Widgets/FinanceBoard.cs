/*
 * Builds a financial summary grid with one row per entry in list: 27 rows and three columns.
 * Header rows, at positions listed in indexes, get a red bar in column 0 and a title that ends
 * with an empty Run collected in Runs. Every other row gets a translated label in column 1 and an
 * empty right-aligned value block in column 2, which carries the matching Taglist entry as its
 * Tag. LanguageChangedEvent later re-translates the column-1 text in place.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    public class FinanceBoard : Grid
    {
        /// <summary>
        /// Returns the backing array itself, so callers see the same header positions the
        /// constructor and LanguageChangedEvent use.
        /// </summary>
        public int[] Indexes { get => indexes; }

        /// <summary>
        /// The position of each entry is its grid row, so its 27 entries must match the 27 rows
        /// created in the constructor.
        /// </summary>
        readonly List<string> list = new List<string>
            { "指标来源",
            "市盈率(TTM)",
            "市净率",
            "每股收益",
            "每股净资产",
            "毛利率",
            "净利率",
            "净资产收益率",
            "资产负债率",
            "商誉净资产比",
            "质押总股本比",
            "利润表",
            "营业总收入",
            "营业总收入同比",
            "净利润",
            "净利润同比",
            "扣非净利润",
            "扣非净利润同比",
            "资产负债表",
            "商誉",
            "资产总计",
            "负债合计",
            "股东权益合计",
            "现金流量表",
            "经营现金流量净额",
            "投资现金流量净额",
            "筹资现金流净额",
            };

        /// <summary>
        /// Parallel to list, index by index, but some wordings differ; entries are used only as the
        /// Tag of value blocks.
        /// </summary>
        readonly List<string> Taglist = new List<string>
            { "指标来源",
            "TTM市盈率",
            "市净率",
            "每股收益",
            "每股净资产",
            "毛利率",
            "净利率",
            "净资产收益率",
            "资产负债率",
            "商誉净资产比",
            "质押总股本比",
            "利润表",
            "营业总收入",
            "营业收入增长率",
            "净利润",
            "净利润增长率",
            "扣非净利润",
            "扣非净利同比",
            "资产负债表",
            "商誉",
            "资产总计",
            "负债合计",
            "股东权益合计",
            "现金流量表",
            "经营现金流量净额",
            "投资现金流量净额",
            "筹资现金流净额",
            };
        /// <summary>
        /// Must stay ascending, because the colouring test in the constructor compares a row
        /// against consecutive pairs of these values.
        /// </summary>
        readonly int[] indexes = new int[] { 0, 11, 18, 23 };
        /// <summary>
        /// Holds one Run per header row, in row order, so Runs[i] belongs to the section that
        /// starts at indexes[i].
        /// </summary>
        public List<Run> Runs { get; set; } = new List<Run>();

        public FinanceBoard()
        {
            this.SetBackgroundKey(BrushKeys.Transparent);

            // The row count is fixed and must equal list.Count.
            Helpers.LoopAction(27, () => RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));

            // Column 0 is auto-sized for the red bar, column 1 takes the remaining width for
            // labels, and column 2 is auto-sized for values.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            for (int index = 0; index < list.Count; index++)
            {
                string item = list[index];
                if (!Indexes.Contains(index))
                {
                    var LeftText = new TextBlock
                    {
                        Text = item.GetCurrentLanguageText(),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0, 2, 0, 2)
                    };
                    LeftText.SetForegroundKey(BrushKeys.Gray8);
                    LeftText.SetFontSizeKey(FontKeys.Smaller);
                    // list.IndexOf(item) equals index only while the entries stay unique; a
                    // duplicate would be placed on the row of its first occurrence.
                    this.AddChild(LeftText, 1, list.IndexOf(item));

                    // Text is left unset; only the Tag identifies which indicator this block
                    // shows.
                    var RightText = new TextBlock
                    {
                        Tag = Taglist[index],
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(0, 2, 4, 2)
                    };

                    // Colours rows strictly between the first two headers (1–10) and between the
                    // third and fourth (19–22); for example, row 5 turns cyan while row 14 keeps
                    // the default foreground.
                    if (index > Indexes[0] && index < Indexes[1] || index > Indexes[2] && index < Indexes[3])
                    {
                        RightText.SetForegroundKey(BrushKeys.Cyan6);
                    }
                    RightText.SetFontSizeKey(FontKeys.Smaller);
                    this.AddChild(RightText, 2, list.IndexOf(item));
                }
                else
                {
                    var rect = new Rectangle
                    {
                        Margin = new Thickness(6, 4, 6, 4),
                        Width = 3,
                    };
                    rect.SetResourceReference(Shape.FillProperty, BrushKeys.Red6);
                    this.AddChild(rect, 0, list.IndexOf(item));

                    var Title = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0, 4, 0, 4)
                    };
                    Title.SetForegroundKey(BrushKeys.Gray9);
                    Title.SetFontSizeKey(FontKeys.Smaller);
                    // Inlines.Add(string) wraps the text in its own Run, which
                    // LanguageChangedEvent later relies on as the first inline.
                    Title.Inlines.Add(item.GetCurrentLanguageText());
                    Title.Inlines.Add("-");
                    // This empty trailing Run lets other code fill in the header suffix without
                    // rebuilding the title.
                    var run = new Run();
                    Runs.Add(run);
                    Title.Inlines.Add(run);

                    this.AddChild(Title, 1, 2, list.IndexOf(item), 1);
                }
            }
        }


        /// <summary>
        /// Only column-1 text blocks are touched, so value blocks and rectangles keep their
        /// content. The row number decides the case because it equals the position in list.
        /// </summary>
        public void LanguageChangedEvent()
        {
            foreach (var child in Children)
            {
                if (child is TextBlock txb && Grid.GetColumn(txb) == 1)
                {
                    if (!Indexes.Contains(Grid.GetRow(txb)))
                    {
                        txb.Text = txb.Text.GetCurrentLanguageText();
                    }
                    else
                    {
                        // Translates only the name Run; the "-" separator and the Run stored in
                        // Runs are left unchanged.
                        var firstRun = txb.Inlines.First() as Run;
                        firstRun.Text = firstRun.Text.GetCurrentLanguageText();
                    }
                }
            }
        }
    }
}
