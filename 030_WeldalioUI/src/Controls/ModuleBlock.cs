/*
 * Wraps a piece of content in a block with a grey header strip that shows a localized title and,
 * optionally, extra labels. The private one-argument constructor builds the header: a left-docked
 * title label on a Brush.F3 background. Each public titled constructor chains to it and then
 * places the header at the top of a body panel. The parameterless constructor shows only a blank
 * header with no title label in it.
 */
using System.Windows;
using System.Windows.Controls;
using Label=System.Windows.Controls.Label;
using UserControl=System.Windows.Controls.UserControl;
using Brushes = System.Windows.Media.Brushes;
using Weldalio.UI;
namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 模块容器
    /// </summary>
    public class ModuleBlock : UserControl
    {
        #region 属性
        private string title;
        public readonly DockPanel dock_header;
        readonly Label tb_title;
       
        #endregion

        #region 方法
        /// <summary>
        /// The content element is the body panel's last child, and a new DockPanel fills with its
        /// last child by default, so the content takes all space under the header.
        /// </summary>
        public ModuleBlock(string title, FrameworkElement fe)
            :this(title)
        {
            DockPanel dock_body = new DockPanel();
            dock_body.AddChild(dock_header, Dock.Top);
            dock_body.AddChild(fe, Dock.Top);
            Content = dock_body;
        }

        /// <summary>
        /// Each tip is docked left after the title label, so tips line up to the right of the title
        /// in the order given.
        /// </summary>
        public ModuleBlock(string title, FrameworkElement fe, params Label[] tips)
            : this(title)
        {
            DockPanel dock_body = new DockPanel();
            foreach (Label tip in tips)
            {
                dock_header.AddChild(tip, Dock.Left);
            }
            dock_body.AddChild(dock_header, Dock.Top);
            dock_body.AddChild(fe, Dock.Top);
            Content = dock_body;
        }

        /// <summary>
        /// 无参数时初始化一个灰色块
        /// </summary>
        public ModuleBlock()        
        {
            title = string.Empty;
            //装它们
            dock_header = new DockPanel { LastChildFill = false };
            tb_title = new Label() { Content = "", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
          
            dock_header.LastChildFill = false;
            dock_header.SetBackgroundKey("Brush.F3");

            // The header itself is the whole content. The tb_title label created above is never
            // added to it.
            Content = dock_header;
        }     
     

        /// <summary>
        /// Builds a header-only block: no content element is added, and the header labels sit on a
        /// Brush.F3 panel.
        /// </summary>
        public ModuleBlock(string title, Label[] labels)
            : this(title)
        {
            DockPanel dock = new DockPanel { LastChildFill = true };
            dock.SetBackgroundKey("Brush.F3");
            dock.AddChild(dock_header, Dock.Top);
            for (int i=0;i<labels.Length;i++)
            {
                if (labels[i] != null)
                {                    
                        // Null entries are skipped. The last array slot is docked right with a
                        // 4-unit right margin; the others dock left with a 4-unit left margin.
                        // Example: [a, b, c] puts a and b after the title and c at the far right.
                        // If the last slot is null, nothing is placed on the right.
                        if (i == labels.Length - 1)
                        {
                            labels[i].Margin = new Thickness(0, 0, 4, 0);
                            dock_header.AddChild(labels[i], Dock.Right);
                        }
                        else
                        {
                            labels[i].Margin = new Thickness(4, 0, 0, 0);
                            dock_header.AddChild(labels[i], Dock.Left);
                        }
                }             
            }
            Content = dock;
        }

        /// <summary>
        /// Sets the font size key on the whole control, so the title and any labels added later
        /// inherit it unless they set their own.
        /// </summary>
        ModuleBlock(string title)
        {
            this.title = string.Empty;
            dock_header = new DockPanel{LastChildFill=false };
            tb_title = new Label() { Content = "", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center,};
            tb_title.Padding = new Thickness(8, 3, 0, 3);
            tb_title.Content = Theme.Languages.GetCurrentLanguageText(title, true);
            dock_header.AddChild(tb_title, Dock.Left);           
            dock_header.SetBackgroundKey("Brush.F3");
            this.title = title;
            this.SetFontSizeKey("FontSize.Smaller");
        }
        #endregion       

        #region 属性
        /// <summary>
        /// The field keeps the raw text as passed in, while the label shows its current-language
        /// lookup.
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                tb_title.Content = Theme.Languages.GetCurrentLanguageText(value, true);
            }
        }
        #endregion

       
        /// <summary>
        /// Sets the label's content through a key and leaves the stored title field unchanged, so
        /// Title can afterwards return a value that differs from what is shown.
        /// </summary>
        public void Set_Ui_Text(string text)
        {
            tb_title.SetContentKey(text);
        }
    }
}
