/*
 * A UserControl that lays out a header strip, a localized title label on a themed background,
 * above or beside other content. The single-title constructor builds the header but leaves Content
 * unset. The other title constructors chain to it, then put the header plus a body element or
 * labels into a DockPanel as Content. The parameterless constructor shows an empty header without
 * a title label. Title and Set_Ui_Text change the label's text after construction.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    public class ModuleBlock : UserControl
    {
        #region Field
        private Label tb_title;
        public DockPanel dock_header; 
        private string title;
        #endregion

        #region Constructor
        /// <summary>
        /// Both dock to the top in order, so the element sits under the header and, as the last
        /// child with default LastChildFill, fills the rest.
        /// </summary>
        public ModuleBlock(string title, FrameworkElement fe) : this(title)
        {
            DockPanel content = new DockPanel();
            content.AddChild(dock_header, Dock.Top);
            content.AddChild(fe, Dock.Top);
            Content = content;
        }

        /// <summary>
        /// Calls with only a title and element bind to the previous overload; tips are docked left
        /// after the title label.
        /// </summary>
        public ModuleBlock(string title, FrameworkElement fe, params Label[] tips) : this (title)
        {
            DockPanel content = new DockPanel();
            foreach (var item in tips)
                dock_header.AddChild(item, Dock.Left);
            content.AddChild(dock_header, Dock.Top);
            content.AddChild(fe, Dock.Top);
            Content = content;
        }

        /// <summary>
        /// The title label is created but never added to the header here.
        /// </summary>
        public ModuleBlock()
        {
            dock_header = new DockPanel() { LastChildFill = false };
            tb_title = new Label() { Content = "", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            this.title = String.Empty;
            dock_header.LastChildFill = false;
            dock_header.SetBackgroundKey(BrushKeys.F3);
            Content = dock_header;
        }

        /// <summary>
        /// The header docks left and null labels are skipped. The entry at the last index docks
        /// right with a 4-unit right margin; the others dock left with a 4-unit left margin.
        /// LastChildFill false keeps the final label from stretching.
        /// </summary>
        public ModuleBlock(string title, System.Windows.Controls.Label[] labels) : this(title)
        {
            DockPanel content = new DockPanel() { LastChildFill = false };
            content.SetBackgroundKey(BrushKeys.F3);
            content.AddChild(dock_header, Dock.Left);
            for (int i = 0; i < labels.Length; i++)
            {
                if(labels[i] != null)
                {
                    if(i == labels.Length - 1)
                    {
                        labels[i].Margin = new Thickness(0, 0, 4, 0);
                        content.AddChild(labels[i], Dock.Right);
                    }
                    else
                    {
                        labels[i].Margin = new Thickness(4, 0, 0, 0);
                        content.AddChild(labels[i], Dock.Left);
                    }
                    
                }
                
            }
            
            Content = content;
        }

        /// <summary>
        /// Displays the localized text of title but keeps the raw key in the title field.
        /// </summary>
        public ModuleBlock(string title)
        {
            dock_header = new DockPanel() { LastChildFill = false };
            tb_title = new Label() { Content = "", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            this.title = String.Empty;
            
            tb_title.Padding = new Thickness(8, 2, 0, 2);
            tb_title.Content = Languages.GetCurrentLanguageText(title);
            dock_header.AddChild(tb_title, Dock.Left);
            dock_header.SetBackgroundKey(BrushKeys.F3);
            this.title = title;
            this.SetFontSizeKey(FontKeys.Smaller);
        }
        #endregion

        #region Property
        public string Title
        {
            // Stores the raw key and shows its localized text.
            get => title; set
            {
                title = value;
                tb_title.Content = Languages.GetCurrentLanguageText(value);
            }
        }
        #endregion

        #region Method
        public void Set_Ui_Text(string text)
        {
            tb_title.set_ui_text(text);
        }
        #endregion
    }
}
