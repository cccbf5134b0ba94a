/*
 * Describes one function as an AvalonEdit completion entry. It builds its list row once, picks an
 * icon by category, and on commit writes the name, with "()" added for bracket functions, over the
 * typed segment.
 */
using System.Windows.Controls;
using Weldalio.UI.Controls;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace Weldalio.DataVisualization.Component
{

    public class MyCompletionData : ICompletionData
    {
        /// <summary>
        /// Built once per entry, and the same control is reused each time the entry is listed.
        /// </summary>
        readonly CompletionListBoxItem _completionListBoxItem;  //补全列表项
        private readonly WeldalioIcon _functionIcon = new WeldalioIcon("DrawingGroup.Formula")
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalAlignment = System.Windows.VerticalAlignment.Top,
            IsEnabled= false,
            Width=12,
            Height=12,
        };

        private readonly WeldalioIcon _colorIcon = new WeldalioIcon("DrawingGroup.BlockLinkScrollColor")
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalAlignment = System.Windows.VerticalAlignment.Top,
            IsEnabled = false,
            Width = 12,
            Height = 12,
        };
        private readonly string _category;
        //知识库中定义的颜色类型字符串
        private const string COLOR_STR_CATEGORY= "线形和颜色";

        /// <summary>
        /// Any non-zero value marks a function written with brackets.
        /// </summary>
        private int _isBracketFunction;


        public MyCompletionData(string text, double priority, string category, string shortDefine,int isBracketFunction)
        {
            Text = text;
            Priority = priority;
            _category = category;
            var viewModel = new CompletionItemViewModel(text, category, shortDefine);
            _completionListBoxItem = new CompletionListBoxItem(viewModel);
            _isBracketFunction = isBracketFunction;
        }



        /// <summary>
        /// Entries in the colour category get the colour icon; every other entry gets the formula
        /// icon.
        /// </summary>
        public UserControl Image => _category== COLOR_STR_CATEGORY? _colorIcon:_functionIcon;

        public string Text { get; private set; }
        /// <summary>
        /// 额外添加括号的后缀用来显示
        /// </summary>
        /// <returns></returns>
        private string GetCompletionText()
        {
            // Example: Text "MAX" with a non-zero flag gives "MAX()"; a zero flag gives "MAX".
            return _isBracketFunction!=0 ? Text + "()" : Text;
        }

        public object Content => _completionListBoxItem; //返回Item的资源模板
        public object Description { get; set; }
        /// <summary>
        /// Settable because each filtering pass assigns it to rank the entry.
        /// </summary>
        public double Priority { get; set; }

        public void Complete(TextArea textArea, ISegment completionSegment, System.EventArgs insertionRequestEventArgs)
        {
            // The replacement reaches the document's Changed event, where an inserted text ending
            // in "()" moves the caret between the brackets and opens the function's tip.
            textArea.Document.Replace(completionSegment, GetCompletionText());
        }

    }
}
