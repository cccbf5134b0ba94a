/*
 * Builds a tabbed image gallery. GalleryImage loads a picture from a path relative to the
 * application directory. Gallery.render docks a strip of radio-button tags beside a TabControl and
 * creates one tag and one tab per item in Items, both holding the same index in Tag. Clicking a
 * tag selects the tab at that index. Items and HeaderPosition must be set before render runs,
 * because render reads them only once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 仿excel图库控件
    /// </summary>
    public class GalleryImage:UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="res">图片路径</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public GalleryImage(string res,double width, double height)
        {
            Image src = new Image();
            try
            {
                // res is appended as-is to the base directory. Any failure to build the Uri or
                // load the bitmap is swallowed. The finally block still sizes and shows the Image,
                // so a missing file leaves an empty area of width × height.
                BitmapImage bi3 = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + res));
                src = new Image()
                {
                    Source = bi3,
                };
            }
            catch (Exception)
            {
            }
            finally
            {
                src.Width = width;
                src.Height = height;
                Content = src;
            }

        }
    }

    /// <summary>
    /// 仿excel图库控件 主要包含tab 
    /// </summary>
    public class Gallery:UserControl
    {
        public DockPanel _main_dock;
        public TabControl _main_tab;
        public Label _main_outer;
        public DockPanel _header_dock;

        private double height;
        private double width;

        /// <summary>
        /// 标题位置
        /// </summary>
        public Dock HeaderPosition { get; set; }

        /// <summary>
        /// item的集合
        /// </summary>
        public List<UserControl> Items { get; set; }


        /// <summary>
        /// 添加控件 并渲染
        /// </summary>
        public void render()
        {
            // _main_outer is passed first, so AddChildOrdered gives it the 5-unit gap on the side
            // facing the tab control. The tab control is passed last and keeps its existing
            // margin.
            _main_dock.AddChildOrdered(HeaderPosition, _main_outer, _main_tab);
            //Dock direction控制标题panel距离较近的一侧不会有边距
            _main_outer.Content = _header_dock;
            // The index links a tag to its tab. Tabs are appended in the same loop, so the index
            // equals the tab's position in _main_tab.Items.
            int index = 0;
            foreach (var item in Items)
            {
                //创建tag
                GalleryTag _button = new GalleryTag()
                {
                    Tag = index,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };

                //创建
                TabItem items = new TabItem() { Tag = index, Content = item, Padding=new Thickness(0) };
                // For example, three items give tags 0, 1 and 2. Tag 0 starts checked with no
                // margin, and tags 1 and 2 get a 5-unit left margin.
                if (index != 0)
                {
                    //第一个tag默认不显示边距
                    _button.Margin = new Thickness(5, 0, 0, 0);
                }
                else
                {
                    //第一个默认选中
                    _button.IsChecked = true;
                }
                _main_tab.Items.Add(items);
                // The handler reads the index from the sender's Tag rather than from the loop
                // variable. All tags share _header_dock as their parent, so as WPF radio buttons
                // they check one at a time.
                _button.Click += (sender, e) =>
                 {
                     int tag = (int)((sender as GalleryTag).Tag);
                     (_main_tab.Items[tag] as TabItem).IsSelected = true;
                 };
                _header_dock.Children.Add(_button);
                index++;
            }
            // Selecting the first page here matches the first tag, which was checked above.
            _main_tab.SelectedIndex = 0;
            _main_tab.Padding = new Thickness(0);
            _main_tab.HideHeader();
        }

        //点击事件处理
        private void GalleryTag_Click(object sender, RoutedEventArgs e)
        {
            int tag = (int)((sender as GalleryTag).Tag);
            (_main_tab.Items[tag] as TabItem).IsSelected = true;
        }
    }

    /// <summary>
    /// AddChildOrdered docks every element on the same side. Each element except the last gets a
    /// 5-unit margin on the side away from the dock edge.
    /// </summary>
    public static class GalleryExtension
    {
        /// <summary>
        /// 按顺序添加子控件 除最后一个外 远离停靠方向的一侧留出边距
        /// </summary>
        public static void AddChildOrdered(this DockPanel container, Dock direction, params FrameworkElement[] elements)
        {
            int top = 0;
            int bottom = 0;
            int left = 0;
            int right = 0;
            int space = 5;
            // For example, Dock.Top sets bottom = 5, so every element but the last gets
            // Thickness(0, 0, 0, 5). The last element's margin is left as it was, not reset to
            // zero. An empty array adds nothing.
            switch (direction)
            {
                case Dock.Left:
                    right = space;
                    break;
                case Dock.Top:
                    bottom = space;
                    break;
                case Dock.Right:
                    left = space;
                    break;
                case Dock.Bottom:
                    top = space;
                    break;
            }
            int index = 0;
            foreach (var element in elements)
            {
                if (index != elements.Length - 1)
                {
                    element.Margin = new Thickness(left, top, right, bottom);
                }
                container.AddChild(element, direction);
                index++;
            }
        }
    }

    /// <summary>
    /// A RadioButton subclass with no added behaviour. The click handler in render casts the sender
    /// to this type.
    /// </summary>
    public class GalleryTag : RadioButton
    {
        public GalleryTag()
        {
        }
    }
}
