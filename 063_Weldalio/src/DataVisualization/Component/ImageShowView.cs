/*
 * Shows a horizontal strip of fixed-size images from a list of URI strings inside a clipped
 * canvas, with arrow labels on each side for scrolling one image at a time. Each resize works out
 * how many 360-wide slots fit, and the cur_max_count setter fills the empty slots through
 * ObjectGenerator, which loads the next image in the list. The right arrow drops the leftmost
 * image into recovery and appends one taken from factory or newly generated; the left arrow does
 * the reverse. The index and cur_index counters, together with the two caches, decide when each
 * arrow is hidden.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Linq;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 绘制图片查看器
/// </summary>
public class ImageShowView : UserControl
{
    /// <summary>
    /// 指标详情的指标名
    /// </summary>
    public string? IndexName { get; set; }
        
    /// <summary>
    /// Every slot uses this size, plus a 10-unit gap, both for the slot count on resize and for the
    /// Canvas.Left of each image.
    /// </summary>
    public readonly double ImageWidth = 360;
    public readonly double ImageHeight = 240;
        
    /// <summary>
    /// 左箭头
    /// </summary>
    private Label arrow_left = new()
    {
        Width = 38, Height = 60,
        Name = "left",
        HorizontalContentAlignment = HorizontalAlignment.Center,
    };

    /// <summary>
    /// 右箭头
    /// </summary>
    private Label arrow_right = new()
    {
        Width = 38, Height = 60,
        Name = "right",
        HorizontalContentAlignment = HorizontalAlignment.Center,
    };

    /// <summary>
    /// 画布
    /// </summary>
    private Canvas canvas = new() { ClipToBounds = true };

    /// <summary>
    /// 图片列表
    /// </summary>
    private List<string> IamgeList;

    /// <summary>
    /// 最外层布局
    /// </summary>
    private DockPanel mainDock = new DockPanel()
    {
        VerticalAlignment = VerticalAlignment.Center,
        HorizontalAlignment= HorizontalAlignment.Center,
        LastChildFill = false
    };

    /// <summary>
    /// 总图片长度
    /// </summary>
    /// <param name="imgs"></param>
    public ImageShowView(String[] imgs)
    {
        // ToList copies the array into a new list, whereas the List overload keeps the list it is
        // given.
        this.IamgeList = imgs.ToList();
        this.CreateDefaultLayout();
    }

    /// <summary>
    /// 当前的最大显示数量
    /// </summary>
    private int _cur_max_count = 0;
    /// <summary>
    /// 当前的最大显示数量
    /// </summary>
    public int cur_max_count
    {
        set
        {
            this._cur_max_count = value;
            // Each resize calls this setter again and only adds borders for slots that are still
            // empty; it stops early once ObjectGenerator runs out of images.
            for (int i = this.canvas.Children.Count; i < _cur_max_count; i++)
            {
                Border? b = this.ObjectGenerator();
                if (b == null)
                    break;
                //插入到固定的位置
                this.canvas.Children.Insert(i,b);
                //画布坐标定位
                Canvas.SetLeft(b, i * ImageWidth + 10 * i + 5);
                Canvas.SetTop(b, 0);
            }
            //图片的总数小于当前最大显示，则直接设以下值
            if (_cur_max_count >= IamgeList.Count) {
                // Once every image fits at once, there is nothing to scroll. A smaller count
                // leaves the arrows as they are.
                arrow_left.Visibility = System.Windows.Visibility.Hidden;
                arrow_right.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        get { return _cur_max_count; }
    }

    /// <summary>
    /// index is the next list position ObjectGenerator loads, so it only grows. cur_index counts
    /// the images up to the right edge of the view, which the arrows compare with the list length.
    /// </summary>
    private int index = 0;
    private int cur_index=0;
    /// <summary>
    /// 对象生成器
    /// </summary>
    /// <returns></returns>
    public Border? ObjectGenerator()
    {
        var border = new Border()
        {
            BorderThickness = new Thickness(1.0),
        };
        border.SetBorderBrushKey(BrushKeys.L1);

        // A null result means the list is used up, which ends the slot-filling loop and hides the
        // right arrow on click.
        if (index >= IamgeList.Count)
        {
            return null;
        }
        var image = new System.Windows.Controls.Image()
        {
            Stretch = Stretch.UniformToFill,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment= HorizontalAlignment.Center,
            Width = ImageWidth,
            Height = ImageHeight
        };
            
        try
        {
            // Both a malformed URI string and a failed image load end up in the catch below.
            BitmapImage bitmapImage = new BitmapImage(new Uri(IamgeList[index]));
            image.Source = bitmapImage;
        }
        catch (Exception e)
        {
             // After a failure the border is still returned with a sourceless image and index
             // still advances, so the slot stays and the next call moves on to the next URI.
             StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
             {
                 WidgetName = "IndicatorDetailWatch",
                 Business = "ObjectGenerator",
             }, e);
        }

        index++;
        cur_index++;

        border.Child = image;
        return border;
    }

    /// <summary>
    /// 总图片长度（列表）
    /// </summary>
    /// <param name="imgs"></param>
    public ImageShowView(List<string> imgs)
    {
        this.IamgeList = imgs;
        this.CreateDefaultLayout();
    }

    /// <summary>
    /// 布局创建方法
    /// </summary>
    private void CreateDefaultLayout()
    {
        this.arrow_left.Content = new WeldalioIcon("ArrowToLeft") { Height = 38 };
        this.arrow_right.Content = new WeldalioIcon("ArrowToRight") { Height = 38 };
        factory = new UICollectionGen();
        recovery = new UICollectionGen();
        // Nothing has scrolled off the left yet, so there is nothing for the left arrow to bring
        // back.
        this.arrow_left.Visibility = System.Windows.Visibility.Hidden;
        this.mainDock.AddChild(arrow_left, Dock.Left);
        this.mainDock.AddChild(canvas, Dock.Left);
        this.mainDock.AddChild(arrow_right, Dock.Right);

        this.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
        {
            double wid = e.NewSize.Width;
            // Room is left for both 38-wide arrows: a width of 1000 gives a 924-wide canvas.
            this.canvas.Width = wid - arrow_left.Width*2;
            this.canvas.Height = e.NewSize.Height;
            // The count is truncated, so 924/360 = 2.56 gives 2 slots, and a partly visible third
            // image is never added.
            this.cur_max_count = (int)(this.canvas.Width / ImageWidth);
        };
        this.Content = mainDock;
        this.arrow_right.PreviewMouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
        {
            // Images that the left arrow pushed off the right edge come back first, in place of
            // newly loaded ones.
            var obj = factory.Pop();
            if (obj == null)
            {
                // ObjectGenerator already increments cur_index itself, so only a reused image
                // needs the increment here.
                obj = this.ObjectGenerator();
            }else cur_index++;
            arrow_left.Visibility = System.Windows.Visibility.Visible;
            //为空表示已经超出了，或者为空
            if (obj == null)
            {
                arrow_right.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            // The leftmost image goes onto the recovery stack so the left arrow can bring it back;
            // the rest shift one slot to the left.
            var ele = canvas.Children[0];
            canvas.Children.RemoveAt(0);
            recovery.Push(ele);
            
            canvas.Children.Add(obj as UIElement);
            for (int i = 0; i < canvas.Children.Count; i++)
                Canvas.SetLeft(canvas.Children[i], i * (ImageWidth + 10) + 5);
            
            // With 5 images and 2 slots, the third right click generates image 5 and sets
            // cur_index to 5, which hides the arrow and sends the tracking action.
            if (cur_index >= IamgeList.Count)
            {
                arrow_right.Visibility = Visibility.Hidden;
                //1.设置Hevo Sdk info
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage,
                    BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
                    "indexstore", "all", IndexName,"imgnext");
            }
        };
        this.arrow_left.PreviewMouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
        {
            var obj = recovery.Pop() as UIElement;
            // The arrow is hidden as soon as the pop leaves recovery empty, so the last image
            // brought back also hides it.
            if (recovery.StackCache.Count < 1)
            {
                arrow_left.Visibility = System.Windows.Visibility.Hidden;
            }
            //为空表示已经超出了，或者为空
            if (obj == null)
            {
                arrow_left.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            // The rightmost image goes back onto the factory stack so the right arrow shows it
            // again before generating new ones.
            var ele = canvas.Children[canvas.Children.Count - 1];
            canvas.Children.RemoveAt(canvas.Children.Count - 1);
            factory.Push(ele);
            
            canvas.Children.Insert(0,obj);
            for (int i = 0; i < canvas.Children.Count; i++)
                Canvas.SetLeft(canvas.Children[i], i * (ImageWidth + 10) + 5);
            arrow_right.Visibility = System.Windows.Visibility.Visible;
            cur_index--;
            // cur_index never drops below the slot count. With 2 slots it goes from 3 back to 2,
            // which matches the view showing the first images again.
            if (cur_index <= cur_max_count) {
                cur_index = cur_max_count;
            }
            //1.设置Hevo Sdk info
            WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage,
                BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
                "indexstore","all",IndexName,"imglast");
            
        };
    }
    /// <summary>
    /// Both are created in CreateDefaultLayout. factory holds images moved off the right edge, and
    /// recovery holds those moved off the left.
    /// </summary>
    private UICollectionFactory factory;
    private UICollectionFactory recovery;
}
