/*
 * Pages through a list of IndexCard items, showing one IndicatorDetailWatch at a time in a clipped
 * canvas with previous and next labels below it. Setting CurCard runs UpdateCardViewer, which adds
 * a view if the current DetailWatch is not already in the canvas and sets the leftIsOver and
 * rightIsOver flags that block paging past either end. Each click takes a cached view from factory
 * or recovery, or builds one with ObjectGenerator, and slides the outgoing and incoming views by
 * the canvas width over 0.5 s. When the storyboard completes, the outgoing view is moved into the
 * opposite cache and isCanMove is set again, which keeps clicks from overlapping an animation.
 * Index is derived from CurCard, so CurCard has to be set before paging does anything useful.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Widgets;
using System;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Apm;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 指标详情UI布局
/// </summary>
internal class IndexDetailWatchLayout : UserControl
{
    /// <summary>
    /// 设置回调方法
    /// </summary>
    public event SetUpHappended? setUpHappended;
    /// <summary>
    /// 返回按钮回调方法
    /// </summary>
    public event ReturnButtonClick? returnClick;
        
    private UICollectionGen factory;
    private UICollectionGen recovery;
    private Canvas canvas;
    public IndicatorDetailWatch? DetailWatch;
    public List<IndexCard> card_list_info; 
    private IndexCard _CurCard;
    public IndexCard CurCard {
        get { return _CurCard; }
        // Every assignment rebuilds the boundary state through UpdateCardViewer, even if the card
        // is the same one.
        set {
            _CurCard = value;
            UpdateCardViewer();
        }
    }
        
    private DockPanel dock;
    private double canvasWid;
    private Label nextIndex,lastIndex;
    private UIElement parent;
    private bool leftIsOver;
    private bool rightIsOver;
    /// <summary>
    /// Writing _CurCard directly skips UpdateCardViewer. Nulling DetailWatch makes the next CurCard
    /// assignment build a new view, because the canvas will not contain null.
    /// </summary>
    public void ClearChildren()
    {
        canvas.Children.Clear();
        factory.DoDispose();
        recovery.DoDispose();
        _CurCard = null;
        DetailWatch = null;
    }

    /// <summary>
    /// 是否可以翻页
    /// </summary>
    private bool isCanMove = true;
    /// <summary>
    /// The canvas shows the detail view and fills the top of the dock. The paging labels go in a
    /// second dock pinned to the bottom.
    /// </summary>
    public IndexDetailWatchLayout(List<IndexCard> cardinfoList, UIElement window,
        SetUpHappended setUpHappended, ReturnButtonClick returnClick)
    {
        parent = window;
        dock = new DockPanel();
        canvas = new Canvas() { MinHeight = 580, ClipToBounds = true };
        factory = new UICollectionGen();
        recovery = new UICollectionGen();
        dock.AddChild(canvas, Dock.Top);
        this.Content = dock;
        lastIndex= new Label()
        {
            Name="last",
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        lastIndex.SetForegroundKey(BrushKeys.C2);
        this.lastIndex.Content = "上一指标";
        lastIndex.PreviewMouseLeftButtonDown += LastIndex_PreviewMouseLeftButtonDown;
        nextIndex = new Label()
        {
            Name = "next",
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
        };
        nextIndex.SetForegroundKey(BrushKeys.C2);
        this.nextIndex.Content = "下一指标";
        nextIndex.PreviewMouseLeftButtonDown += NextIndex_PreviewMouseLeftButtonDown;

        //创建按钮设置
        var indexDock = new DockPanel()
        {
            LastChildFill = false,
            Margin = new Thickness(8, 10, 8, 16)
        };
        indexDock.AddChild(lastIndex, Dock.Left);
        indexDock.AddChild(nextIndex, Dock.Right);
        dock.AddChild(indexDock, Dock.Bottom);
        
        this.card_list_info = cardinfoList;
        //大小更新
        canvas.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
        {
            // Used as the slide distance for both animations, so it stays 0 until the canvas has
            // been laid out.
            this.canvasWid = e.NewSize.Width;
        };

        this.setUpHappended = setUpHappended;
        this.returnClick = returnClick;
    }
    /// <summary>
    /// 当前指标名称表示
    /// </summary>
    public int Index
    {
        // Found by reference search in card_list_info, so it is -1 while CurCard is unset or not
        // one of the listed cards.
        get { return card_list_info.IndexOf(CurCard); }
    }

    private void NextIndex_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // isCanMove is false while a slide is running, so clicks during the animation are dropped
        // rather than queued.
        if (rightIsOver || !isCanMove) return;
            
        var obj = factory.Pop() as IndicatorDetailWatch;
        // At Index 2 of 5 cards, the view for card 3 is built only when factory returns nothing.
        obj ??= ObjectGenerator(this.Index + 1);
        // The check for the last card happens after the pop, so clicking while on the last card
        // sets rightIsOver and stops any further attempts.
        if (obj == null || Index + 1 == card_list_info.Count)
        {
            (sender as Label).SetForegroundKey(BrushKeys.C2);
            rightIsOver = true;
            return;
        }
        // CurCard is set before DetailWatch is replaced, so UpdateCardViewer still finds the old
        // view in the canvas and adds no second one.
        this.CurCard = card_list_info[Index + 1];
        this.DetailWatch = obj;
        lastIndex.SetForegroundKey(BrushKeys.C2);
        leftIsOver = false;
        var animation = new DoubleAnimation();
        animation.From = 0;
        // With an 800-wide canvas, the old view moves from 0 to -800 while the new one moves from
        // 800 to 0.
        animation.To = -canvasWid;
        animation.Duration = new Duration(TimeSpan.FromSeconds(0.5));

        var animation2 = new DoubleAnimation();
        animation2.From = canvasWid;
        animation2.To = 0;
        animation2.Duration = new Duration(TimeSpan.FromSeconds(0.5));

        this.canvas.Children.Add(obj);
        Canvas.SetLeft(obj, 0);
        Canvas.SetTop(obj, 0);
        // Before the Add, the canvas holds only the current view, so Children[0] is the outgoing
        // one.
        Storyboard.SetTarget(animation, this.canvas.Children[0]);
        Storyboard.SetTarget(animation2, obj);
        Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
        Storyboard.SetTargetProperty(animation2, new PropertyPath(Canvas.LeftProperty));

        Storyboard storyboard = new Storyboard();
        storyboard.Children.Add(animation);
        storyboard.Children.Add(animation2);
        storyboard.Completed += Story_Completed;
        storyboard.Begin();
        // The flag is cleared only in the Completed handler, which is where paging is allowed
        // again.
        isCanMove = false;
    }

    private void LastIndex_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (leftIsOver || !isCanMove) return;

        var obj = recovery.Pop() as IndicatorDetailWatch;
        obj ??= ObjectGenerator(this.Index - 1);
        if (obj == null || Index == 0)
        {
            (sender as Label).SetForegroundKey(BrushKeys.C2);
            leftIsOver = true;
            return;
        }
        this.CurCard = card_list_info[Index - 1];
        this.DetailWatch = obj;
        nextIndex.SetForegroundKey(BrushKeys.C2);
        rightIsOver = false;
        var animation = new DoubleAnimation();
        animation.From = 0;
        animation.To = canvasWid;
        animation.Duration = new Duration(TimeSpan.FromSeconds(0.5));

        var animation2 = new DoubleAnimation();
        animation2.From = -canvasWid;
        animation2.To = 0;
        animation2.Duration = new Duration(TimeSpan.FromSeconds(0.5));
        // Inserting at 0 makes the outgoing view Children[1], which is what the animation and
        // Story_Completed1 refer to.
        this.canvas.Children.Insert(0, obj);
        Canvas.SetLeft(obj, 0);
        Canvas.SetTop(obj, 0);
        Storyboard.SetTarget(animation, this.canvas.Children[1]);
        Storyboard.SetTarget(animation2, obj);
        Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
        Storyboard.SetTargetProperty(animation2, new PropertyPath(Canvas.LeftProperty));

        Storyboard storyboard = new Storyboard();
        storyboard.Children.Add(animation);
        storyboard.Children.Add(animation2);
        storyboard.Completed += Story_Completed1;
        storyboard.Begin();
        isCanMove = false;
    }
    private void Story_Completed1(object sender, System.EventArgs e)
        {
            if (this.canvas.Children.Count > 1)
            {
                // The view that slid out to the right is kept in factory so that the next click
                // forward reuses it.
                this.factory.Push(this.canvas.Children[1]);
                this.canvas.Children.RemoveAt(1);
            }
            isCanMove = true;
            //1.设置Hevo Sdk info
            WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage,
            BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
            "indexstore", "all", CurCard.index_name,"last");
        }

    private void Story_Completed(object sender, System.EventArgs e)
    {
        if (this.canvas.Children.Count>1)
        {
            // The view that slid out to the left is kept in recovery for the next click back.
            this.recovery.Push(this.canvas.Children[0]);
            this.canvas.Children.RemoveAt(0);
        }
        isCanMove = true;
        //1.设置Hevo Sdk info
        WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage,
            BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
            "indexstore", "all", CurCard.index_name,"next");
    }

    /// <summary>
    /// 更新卡查看器
    /// </summary>
    /// <returns></returns>
    private void UpdateCardViewer()
    {
        // The first CurCard assignment, and the first one after ClearChildren, build and place the
        // view here. Paging clicks supply their own view instead.
        if (!canvas.Children.Contains(DetailWatch))
        {
            DetailWatch = new IndicatorDetailWatch(this.CurCard, parent, returnClick, setUpHappended);
            canvas.Children.Add(DetailWatch);
            Canvas.SetTop(DetailWatch, 0);
            Canvas.SetLeft(DetailWatch, 0);
        }

        // A single-card list only reaches the first branch. It clears rightIsOver, which an
        // earlier visit to the last card may have set.
        if (Index == 0)
        {
            lastIndex.SetForegroundKey(BrushKeys.C2);
            leftIsOver = true;
            rightIsOver = false;
        }
        else if (Index + 1 == card_list_info.Count)
        {
            nextIndex.SetForegroundKey(BrushKeys.C2);
            rightIsOver = true;
        }
        else
        {
            lastIndex.SetForegroundKey(BrushKeys.C2);
            nextIndex.SetForegroundKey(BrushKeys.C2);
            leftIsOver = false;
            rightIsOver = false;
        }
    }
    /// <summary>
    /// 对象生成器
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public IndicatorDetailWatch? ObjectGenerator(int index)
    {
        // Out-of-range positions, including the -1 from an unset CurCard, give null, which the
        // click handlers treat as the end of the list.
        if (index >= card_list_info.Count || index < 0)
        {
            return null;
        }
        else
        {
            return new IndicatorDetailWatch(card_list_info[index], parent, returnClick,setUpHappended);
        }
    }
}
