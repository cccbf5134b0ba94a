/*
 * A horizontal image carousel: a clipped canvas sits between a left and a right arrow label, shows
 * as many fixed-size images as fit its width, and loads them in order from a list of image
 * addresses. Each resize sets cur_max_count, which appends bordered images from ObjectGenerator
 * until the canvas holds that many. The right arrow moves the first item into recovery and appends
 * an item popped from factory or newly generated. The left arrow does the reverse and moves the
 * last item into factory. index counts the addresses already turned into items, and cur_index
 * tracks the rightmost position shown, which decides arrow visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using System.Windows.Media.Imaging;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

using Weldalio.Context.Misc;

namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    public class ImageShowView:UserControl
    {
        private Label arrow_left;
        private Label arrow_right;
        private Canvas canvas;
        /// <summary>
        /// Image addresses in display order; each one is passed to a Uri when its item is
        /// generated.
        /// </summary>
        List<String> IamgeList;
        private DockPanel mainDock;
        /// <summary>
        /// The getter always returns 360 and the setter discards its value, so ImageHeight is
        /// always 360 / 1.5 = 240.
        /// </summary>
        public double ImageWidth { get { return 360; } set{ } }
        public double ImageHeight { get { return ImageWidth / 1.5; } set { } }
        /// <summary>
        /// Left of slot i: a 5 margin, then one image width and a 10 gap per slot before it.
        /// </summary>
        private double SlotLeft(int i) => i * ImageWidth + 10 * i + 5;
        /// <summary>
        /// 画布最大Item数量
        /// </summary>
        int _cur_max_count;
        List<Image> list;
        /// <summary>
        /// 下一张待加载图片的序号
        /// </summary>
        int index;
        /// <summary>
        /// 已经创建的,未加入到visual tree 上的item
        /// </summary>
        Charting.IndexManager.UICollectionFactory factory;
        /// <summary>
        /// 从画布左侧移出的item
        /// </summary>
        Charting.IndexManager.UICollectionFactory recovery;
        /// <summary>
        /// 当前显示到的位置
        /// </summary>
        int cur_index;

        public string IndexName { get; set; }

        /// <summary>
        /// The controls are created before CreateDefaultLayout because that method docks them and
        /// hooks their events; the array is copied into a new list.
        /// </summary>
        public ImageShowView(string[] imgs)
        {


            arrow_left = new Label { Width = 38, Height = 60, Name = "left",HorizontalContentAlignment= System.Windows.HorizontalAlignment.Center };
            
            arrow_right = new Label { Width = 38, Height = 60, Name = "right", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
            
            canvas = new Canvas { ClipToBounds = true };

            mainDock = new DockPanel() { LastChildFill=false, VerticalAlignment= System.Windows.VerticalAlignment.Center, HorizontalAlignment=System.Windows.HorizontalAlignment.Center };

            list = new List<Image>();


            IamgeList = imgs.ToList();
            CreateDefaultLayout();
        }

        public int cur_max_count
        {
            get { return _cur_max_count; }
            // Each assignment fills the canvas up to value items from the next unloaded address; items
            // added by earlier resizes stay on the canvas.
            set {
                _cur_max_count = value;
                // The loop starts at the current child count, so only slots beyond the items
                // already shown are filled. With a canvas 724 wide, 724 / 360 truncates to 2, and
                // item 1 is placed at 1*360 + 10 + 5 = 375.
                for (int i=canvas.Children.Count;i<_cur_max_count;i++)
                {
                    var obj =  ObjectGenerator();
                    // A null result means every address has already been turned into an item, so
                    // no further slots are filled.
                    if(obj==null)
                    {
                        break;
                    }
                   canvas.Children.Insert(i,obj); 
                    Canvas.SetLeft(obj, SlotLeft(i));
                    Canvas.SetTop(obj, 0);
                }

                //小与最大限数则直接显示全部
                if(_cur_max_count>=IamgeList.Count)
                {
                    // When every image fits at once, there is nothing to scroll to, so both arrows
                    // are hidden.
                    arrow_left.Visibility = arrow_right.Visibility= System.Windows.Visibility.Hidden;
                }
                
            }
        }

        /// <summary>
        /// Builds a 1-pixel border keyed to the L1 brush and returns null once index has reached
        /// the end of the list. A failed load is only logged, and the image stays without a source,
        /// but index and cur_index still advance, so that address is not tried again.
        /// </summary>
        public Border ObjectGenerator()
        {
            Border border=new Border()
            {
                BorderThickness=new Thickness(1)
            };
            

            BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);

            if (index >= IamgeList.Count)//图片全部加载完毕
                {
                    return null;
                }
            Image image = new Image {  Stretch = System.Windows.Media.Stretch.UniformToFill, VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center,Width=ImageWidth,Height=ImageHeight };
                try
                {
                    var bl = new BitmapImage(new Uri(IamgeList[index]));
                    image.Source = bl;
                }catch(Exception e)
                {
                    Logger.Error("ObjectGenerator Image loadedfailed "+e.Message+" ",true);
                }
                index++;
                cur_index++;
                border.Child= image;
            return  border;
        }

        /// <summary>
        /// The given list is stored by reference rather than copied, so the view reads whatever the
        /// caller's list holds when later items are generated.
        /// </summary>
        public ImageShowView(List<String> imgs)
        {


            arrow_left = new Label { Width = 38, Height = 60, Name = "left" ,HorizontalContentAlignment= System.Windows.HorizontalAlignment.Center};
            
            arrow_right = new Label { Width = 38, Height = 60, Name = "right",HorizontalContentAlignment= System.Windows.HorizontalAlignment.Center };
            
            canvas = new Canvas { ClipToBounds = true };

            mainDock = new DockPanel() { LastChildFill = false, VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };

            list = new List<Image>();


            IamgeList = imgs;
            CreateDefaultLayout();
        }

        private void CreateDefaultLayout()
        {
            

            arrow_left.Content = new WeldalioIcon("ArrowToLeft") { Height = 38 };
            arrow_right.Content = new WeldalioIcon("ArrowToRight") { Height=38};


            factory = new Charting.IndexManager.UICollectionGen();

            recovery = new Charting.IndexManager.UICollectionGen();

            // The left arrow starts hidden because no item has yet been shifted out on the left.
            arrow_left.Visibility = System.Windows.Visibility.Hidden;

            mainDock.AddChild(arrow_left, Dock.Left);
            mainDock.AddChild(canvas, Dock.Left);
            mainDock.AddChild(arrow_right,Dock.Right);

            


            SizeChanged += new SizeChangedEventHandler((o, e) =>
            {
                var width = e.NewSize.Width;
                // Two arrow widths (2 * 38 = 76) are reserved, and the result is floored at 0. For
                // example, a width of 800 gives a 724-wide canvas.
                canvas.Width = Math.Max(0, width - arrow_left.Width * 2);
                canvas.Height = e.NewSize.Height;
                cur_max_count = (int)(canvas.Width / ImageWidth);


            });

            Content = mainDock;
            //向右箭头
            arrow_right.PreviewMouseLeftButtonDown+=new MouseButtonEventHandler((o, e) => 
            {
                if (canvas.Children.Count == 0) return;
                // An item popped from factory was shown before, so cur_index is advanced here. A
                // newly generated item advances cur_index inside ObjectGenerator instead.
                var factory_obj = factory.Pop(); { arrow_left.Visibility = System.Windows.Visibility.Visible; }

                if (factory_obj == null)
                {
                    factory_obj = ObjectGenerator();
                }
                else
                {
                    cur_index++;
                }
                // Neither factory nor the generator had an item, so the view is already at the
                // end. The right arrow is hidden and nothing shifts.
                if(factory_obj==null)
                {
                    arrow_right.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }

                //原始的集合第一个对象
                var old = canvas.Children[0];


                //将原始的集合第一个对象移除掉
                canvas.Children.RemoveAt(0);

                //从原始的集合第一个对象先存在Recovery factory里
                recovery.Push(old);

                //将剩余对象的left左移一格
                for (int i = 0; i < canvas.Children.Count; i++)
                    Canvas.SetLeft(canvas.Children[i], SlotLeft(i));

                //将另一个从factory里取出来的对象插入到原始的集合最后部分
                canvas.Children.Add((factory_obj as UIElement));
                // The newly shown item is placed in the last slot.
                Canvas.SetLeft((factory_obj as UIElement), SlotLeft(canvas.Children.Count - 1));
                // cur_index reaching the list count means the last image is now on screen, so the
                // right arrow is hidden and an "imgnext" action is reported with the index name.
                if (cur_index >= IamgeList.Count)
                {
                    arrow_right.Visibility = System.Windows.Visibility.Hidden;
                    //上报埋点数据
                    //index_index/取到几/指数名称/滚动图点击下一张
                    WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.Keyboard, BratenorUserInput.None, BratenorBurying.DoingNow ,"indexstore","all",this.IndexName,"imgnext");

                }

            });
            //向左箭头
            arrow_left.PreviewMouseLeftButtonDown+=new MouseButtonEventHandler((o, e) =>
            {
                // The left arrow is hidden as soon as recovery is left empty, meaning the first
                // image is back in the first slot.
                var recovery_obj = (UIElement)recovery.Pop(); if (recovery.StackCache.Count < 1) { arrow_left.Visibility = System.Windows.Visibility.Hidden; }
                if (recovery_obj==null )
                {
                    arrow_left.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }

                //原始的集合最后一个对象
                var old = canvas.Children[canvas.Children.Count - 1];


                //将原始的集合最后一个对象移除掉
                canvas.Children.RemoveAt(canvas.Children.Count - 1);

                //将原始的集合最后一个对象先存在factory里
                factory.Push(old);

                //将剩余对象的left右移一格
                for (int i = 0; i < canvas.Children.Count; i++)
                    Canvas.SetLeft(canvas.Children[i], SlotLeft(i + 1));

                //将从recovery里取出来的对象插入到集合最前部分
                canvas.Children.Insert(0,recovery_obj as UIElement);
                
                // 5 is the left of slot 0, the same value SlotLeft(0) gives.
                Canvas.SetLeft(recovery_obj, 5);

                arrow_right.Visibility = System.Windows.Visibility.Visible;

                // cur_index is clamped so it never falls below cur_max_count. For example, with 2
                // slots and cur_index at 3, the step down gives 2, and 2 <= 2 keeps it at 2.
                cur_index--;
                if (cur_index <= cur_max_count)
                {
                    cur_index = cur_max_count;
                }
                //上报埋点数据
                //index_index/取到几/指数名称/滚动图点击上一张
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.Keyboard, BratenorUserInput.None, BratenorBurying.DoingNow, "indexstore", "all", this.IndexName,"imglast");
            });
        }
    }

    /// <summary>
    /// A plain data holder for an old and a new name, which default to empty strings, each paired
    /// with a flag that defaults to false.
    /// </summary>
    public class WrapItemChangeInfo
    {
        public WrapItemChangeInfo()
        {         
        }

        public bool is_old_zhutu = false;
        public bool is_new_zhutu = false;

        public string old_name="";
        public string new_name="";
    }


}
