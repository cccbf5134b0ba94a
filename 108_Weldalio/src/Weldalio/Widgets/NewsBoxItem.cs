/*
 * Builds a WPF news-list row holding one or two entries side by side. Each entry is a DockPanel
 * with a bracketed category on the left, the title filling the middle and a time text on the
 * right. The constructors read NewsBoxItemInfo records, pass their fields to CreateOneItemPanel,
 * and add the resulting panels to a shared DockPanel that becomes the control's content. Only the
 * two-entry constructor adds hover handlers, which switch each panel's background between the T1
 * and Transparent theme brushes. InfoConfigItem pairs an InfoType with a column layout, which
 * defaults to one column.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI;


/*
 * NewsBoxItem.cs define the secondary page's news item UI
 *   | --- category ---  ------------- title ------------ time ---- |
 *   | --- category ---  ------------- title ------------ time ---- |
 *   |-----News Content item of column 2--- | ----News Content item of column 2 ----|
 */
namespace Weldalio.Widgets
{
    public class NewsBoxItem : UserControl
    {
        /// <summary>
        /// Under DockPanel defaults, each child docks left and the last child added fills the rest,
        /// so in the two-entry case the right panel takes any leftover width.
        /// </summary>
        private DockPanel mainPanel = new DockPanel();
        public DockPanel leftPanel = new DockPanel();
        /// <summary>
        /// Stays null when the single-entry constructor is used.
        /// </summary>
        public DockPanel rightPanel;
        public NewsBoxItem(NewsBoxItemInfo itemInfo)
        {
            this.Content = this.mainPanel;
            this.leftPanel = this.CreateOneItemPanel(itemInfo.Category,
                                                        itemInfo.Title,
                                                        itemInfo.Url,
                                                        itemInfo.Time,
                                                        itemInfo.Width);
            this.mainPanel.Children.Add(this.leftPanel);
        }

        public NewsBoxItem(NewsBoxItemInfo leftItemInfo, NewsBoxItemInfo rightItemInfo)
        {
            this.Content = this.mainPanel;
            this.leftPanel = this.CreateOneItemPanel(leftItemInfo.Category,
                                                        leftItemInfo.Title,
                                                        leftItemInfo.Url,
                                                        leftItemInfo.Time, 
                                                        leftItemInfo.Width + 15);
            this.rightPanel = this.CreateOneItemPanel(rightItemInfo.Category,
                                                        rightItemInfo.Title,
                                                        rightItemInfo.Url,
                                                        rightItemInfo.Time,
                                                        rightItemInfo.Width);
            // Puts a 10-unit gap between the two entries.
            this.rightPanel.Margin = new Thickness(10, 0, 0, 0);
            this.mainPanel.Children.Add(this.leftPanel);
            this.mainPanel.Children.Add(this.rightPanel);


            // SetResourceReference looks the brush up by theme key, so the highlight follows theme
            // resource changes instead of keeping a fixed brush.
            this.leftPanel.MouseEnter += delegate (object sender, System.Windows.Input.MouseEventArgs e) 
              {
                  this.leftPanel.SetResourceReference(
                      Control.BackgroundProperty, BrushKeys.T1
                      );
              };

            this.leftPanel.MouseLeave += delegate (object sender, System.Windows.Input.MouseEventArgs e)
              {
                  this.leftPanel.SetResourceReference(Control.BackgroundProperty,
                      BrushKeys.Transparent);
              };

            this.rightPanel.MouseEnter += delegate (object sender, System.Windows.Input.MouseEventArgs e)
              {
                  this.rightPanel.SetResourceReference(
                      Control.BackgroundProperty, BrushKeys.T1
                      );
              };

            this.rightPanel.MouseLeave += delegate (object sender, System.Windows.Input.MouseEventArgs e)
              {
                  this.rightPanel.SetResourceReference(Control.BackgroundProperty,
                      BrushKeys.Transparent);
              };

        }
            
        /// <summary>
        /// Returns a panel of fixed height 20 at the given width; a null or empty category returns
        /// it empty, dropping the title, time and url.
        /// </summary>
        private DockPanel CreateOneItemPanel(string category, string title, string url, string time, double width)
        {
            TextBlock categoryTextBlock = new TextBlock();
            TextBlock hereTextBlock = new TextBlock();
            ShowTipTextBlock newsTitleTextBlock = new ShowTipTextBlock();
            DockPanel dockPanel= new DockPanel
            {
                LastChildFill = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                Width = width,
                Height = 20
            };

            //category
            if (string.IsNullOrEmpty(category))
            {
                return dockPanel;
            }
            categoryTextBlock.Text = category;
            categoryTextBlock.Margin = new Thickness(2, 0, 16, 0);
            dockPanel.Children.Add(categoryTextBlock);
            DockPanel.SetDock(categoryTextBlock, System.Windows.Controls.Dock.Left);


            hereTextBlock.Margin = new Thickness(0, 0, 2, 0);
            // The time block is added before the title, so the title is the last child and
            // LastChildFill lets it take the width left between category and time.
            dockPanel.Children.Add(hereTextBlock);
            DockPanel.SetDock(hereTextBlock, System.Windows.Controls.Dock.Right);
            
            newsTitleTextBlock.TextWrapping = TextWrapping.NoWrap;
            newsTitleTextBlock.Text = title;
            dockPanel.Children.Add(newsTitleTextBlock);
            DockPanel.SetDock(newsTitleTextBlock, System.Windows.Controls.Dock.Left);

            newsTitleTextBlock.VerticalAlignment = VerticalAlignment.Center;
            categoryTextBlock.VerticalAlignment = VerticalAlignment.Center;
            hereTextBlock.VerticalAlignment = VerticalAlignment.Center;

            // Keeps the url on the panel itself; nothing in this class reads it back.
            dockPanel.Tag = url;
            hereTextBlock.Text = time;

            // A category "Sports" shows as "[Sports]", while Tag keeps the unbracketed value.
            categoryTextBlock.Text = "[" + category + "]";

            categoryTextBlock.Tag = category;

            // The translated title only takes effect through the final Text assignment below,
            // replacing the untranslated text set earlier; the category is translated in its
            // bracketed form.
            title = Languages.GetCurrentLanguageText(title, true, false);
            categoryTextBlock.Text = Languages.GetCurrentLanguageText(categoryTextBlock.Text, true, false);
            
            //strip line breaks from the title
            if(title.EndsWith("\n"))
            {
                title = title.Replace("\n", "");
            }
            newsTitleTextBlock.Text = title;

            return dockPanel;
        }
    }

    /// <summary>
    /// Plain data holder for one entry; the parameterless constructor leaves the strings null and
    /// Width at 0.
    /// </summary>
    public  class NewsBoxItemInfo
    {
        public string Category;
        public string Title;
        public string Url;
        public string Time;
        public double Width;
        public NewsBoxItemInfo(string category,string title,string url,string time,double width)
        {
            this.Category = category;
            this.Title = title;
            this.Url = url;
            this.Time = time;
            this.Width = width;
        }
        public NewsBoxItemInfo()
        {

        }
    }

    /// <summary>
    /// Pairs an info type with its column layout.
    /// </summary>
    class InfoConfigItem
    {
        public InfoType type { get; set; }
        public InfoColumnType columnType { get; set; }
        /// <summary>
        /// Callers that omit the layout get InfoColumnType.OneColumn.
        /// </summary>
        public InfoConfigItem(InfoType type,InfoColumnType soureType=InfoColumnType.OneColumn)
        {
            this.type = type;
            this.columnType = soureType;
        }
    }
}
