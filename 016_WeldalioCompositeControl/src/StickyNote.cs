/*
 * Shows a cell's latest sticky note in a popup. The DiyToolTipPopup constructor builds a fixed
 * layout once and keeps references to its three text controls. The layout has a header row with a
 * triangular flag badge, a width-capped title and a date, then a separator and a clipped content
 * line. Set_PopupValue refreshes only those three controls from a CellData: the title comes from
 * the cell text, and the date and content come from the last note in the cell's note list.
 * StickyNoteItem only holds display strings, and nothing in this file reads it.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 便签数据展示格式
    /// </summary>
    public class StickyNoteItem
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 扩充标题
        /// </summary>
        public string SpareTitle { get; set; }
        /// <summary>
        /// 证券简称
        /// </summary>
        public string SecurityName { get; set; }
        /// <summary>
        /// 发布日期
        /// </summary>
        public string DateTime { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
    }
    /// <summary>
    /// 便签展示气泡框
    /// </summary>
    public class DiyToolTipPopup : Popup
    {
        /// <summary>
        /// These are the controls Set_PopupValue writes to; ToolTipGrid assigns them, and the
        /// constructor calls it, so they are set once construction ends.
        /// </summary>
        private Label DateTime;
        private TextBlock NoteContent;
        private ShowTipTextBlock Title;
        private Border _Content;
        public DiyToolTipPopup()
        {
            // Goes through the PopupContent setter, so the built border also becomes the popup's
            // Child.
            this.PopupContent = ToolTipGrid();
        }
        /// <summary>
        /// 设置便签Tip样式
        /// </summary>
        /// <returns></returns>
        private Border ToolTipGrid()
        {
            Border G_Border = new Border() { BorderThickness=new Thickness(1)};
            G_Border.SetBorderBrushKey(BrushKeys.L2);
            Grid G_Main = new Grid() { MaxHeight=120 };
            G_Main.SetBackgroundKey(BrushKeys.F3);
            // With GridUnitType.Auto the numeric value is ignored, so each row sizes to its
            // content: header, then separator, then note text. Only the 340-pixel column has a
            // fixed size.
            G_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Auto) });
            G_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(7, GridUnitType.Auto) });
            G_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Auto) });
            G_Main.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(340, GridUnitType.Pixel) });
            // LastChildFill is off, so the date, added last, docks to the right edge instead of
            // stretching over the space left after the flag and title.
            DockPanel dp1 = new DockPanel() { LastChildFill =false};
            Separator Separator_title = new Separator() { Height = 1,Width=300 };
            // A right triangle with 21-unit legs at the top-left; its size and fill key are then
            // overridden, and the new fill reference replaces the F1 one that GetFlagPath set.
            Shape shape = NumDicCollection.GetFlagPath("M0,0 L21,0 L0,21 z");
            shape.Width = 21;
            shape.Height = 21;
            shape.Margin = new Thickness(0, 0, 0, 0);
            shape.SetResourceReference(Shape.FillProperty,BrushKeys.SecurityName);
            // The T glyph, shrunk to 10 by 10, is laid over the triangle by GetFlagGrid; the
            // label's top-left alignment and 2-unit margin keep it inside the triangle's corner.
            Path Path_Circle = NumDicCollection.GetFlagPath(NumDicCollection.NumDic["T"]);
            Path_Circle.Width = 10;
            Path_Circle.Height = 10;
            Path_Circle.Stretch = Stretch.Uniform;

            // The cast holds because GetFlagPath returns a Path, even though shape is typed as
            // Shape.
            Grid FlagGrid =NumDicCollection.GetFlagGrid(new Label() 
            {
                Content = Path_Circle, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top,Margin = new Thickness(2, 2, 0, 0)
            },(Path)shape);

            Separator_title.SetBackgroundKey(BrushKeys.F1);
            // Measures seven wide characters in the Bigger font to cap the title width, so long
            // titles stop at about seven characters.
            FormattedText GetSize = Sdk.Helpers.MakeFormattedText("国国国国国国国", Brushes.White, Theme.Fonts[FontKeys.Bigger]);
            Title = new ShowTipTextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                MaxWidth = GetSize.Width,
            };
            DateTime = new Label { VerticalContentAlignment = VerticalAlignment.Center,Margin =new Thickness(0,0,20,0)};
            NoteContent = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin =new Thickness(20,-2,20,5),
                ClipToBounds =true,
            };

            TextBlockExtension.SetFontSizeKey(Title, FontKeys.Bigger);
            ControlExtension.SetFontSizeKey(DateTime, FontKeys.Bigger);
            TextBlockExtension.SetFontSizeKey(NoteContent, FontKeys.Bigger);
            TextBlockExtension.SetForegroundKey(Title, BrushKeys.C2);
            ContentControlExtension.SetForegroundKey(DateTime, BrushKeys.C2);
            TextBlockExtension.SetForegroundKey(NoteContent, BrushKeys.C2);


            // Left docks apply in child order, so the flag sits leftmost and the title follows it.
            DockPanel.SetDock(Title, Dock.Left);
            DockPanel.SetDock(DateTime, Dock.Right);
            DockPanel.SetDock(FlagGrid, Dock.Left);

            dp1.Children.Add(FlagGrid);
            dp1.Children.Add(Title);
            dp1.Children.Add(DateTime);

            G_Main.Children.Add(Separator_title);

            // Rows 0 to 2 stack the header, separator and note text from top to bottom; dp1 is
            // added last but shares no row, so the add order causes no overlap.
            Grid.SetColumn(dp1, 0);
            Grid.SetRow(dp1, 0);
            Grid.SetColumn(Separator_title, 0);
            Grid.SetRow(Separator_title, 1);
            Grid.SetColumn(NoteContent, 0);
            Grid.SetRow(NoteContent, 2);
            G_Main.Children.Add(NoteContent);
            G_Main.Children.Add(dp1);

            G_Border.Child = G_Main;

            return G_Border;
        }
        /// <summary>
        /// 便签日志内容框
        /// </summary>
        public Border PopupContent
        {
            get { return _Content; }
            // Replacing the content also swaps the popup's Child. Set_PopupValue still writes to
            // the controls ToolTipGrid built, so a border assigned here from elsewhere is not
            // updated by it.
            set
            {
                _Content =value;
                this.Child = value;
            }
        }

        /// <summary>
        /// 动态改变文本
        /// </summary>
        /// <param name="_CellData"></param>
        public void Set_PopupValue(CellData _CellData) 
        {
            if (this.DateTime !=null) 
            {
                // Null-conditional access leaves the date blank when the cell has no note object,
                // no note list or an empty list; only the newest note is shown.
                this.DateTime.Content = _CellData.Lbl_StickyNote?.StickyNotes?.LastOrDefault()?.TimeStamp;
            }
            if (this.Title != null)
            {
                // The title comes from the cell's own text, not from the note's Title.
                this.Title.Text = _CellData.value;
            }
            if (this.NoteContent != null)
            {
                this.NoteContent.Text = _CellData.Lbl_StickyNote?.StickyNotes?.LastOrDefault()?.Content;
            }
        }
    }
}
