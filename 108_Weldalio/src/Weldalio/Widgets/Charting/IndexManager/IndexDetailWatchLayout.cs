/*
 * Shows one IndexCard at a time in a clipped canvas and slides to the neighbouring card of
 * card_list_info when the last or next label is clicked. A next click takes a page from factory or
 * builds one for Index + 1. It slides the current page out to the left and the new one in from the
 * right, and on completion moves the old page onto recovery. A last click does the same with the
 * stacks and directions swapped, so factory holds pages to the right, recovery holds pages to the
 * left, and both are reused before a new IndexDetailWatch is built. CurCard must be set before
 * DetailWatch is replaced, and isCanMove blocks clicks while a slide runs.
 */
using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets.Charting.IndexManager
{
    /// <summary>
    /// 用于查看指标详细页面的界面。
    /// 可以向左向右滑动切换的界面。
    /// 当然也可以点击左右的文字查看别的指标卡。
    /// </summary>
    class IndexDetailWatchLayout : UserControl
    {
        /// <summary>
        /// Holds the visible page and, during a slide, the incoming one as well; ClipToBounds hides
        /// whatever lies outside its width.
        /// </summary>
        Canvas canvas;
        /// <summary>
        /// Pages that slid out to the right after a last click, reused by the next next click.
        /// </summary>
        UICollectionGen factory;
        /// <summary>
        /// Pages that slid out to the left after a next click, reused by the next last click.
        /// </summary>
        UICollectionGen recovery;
        public IndexDetailWatch DetailWatch;
        public List<IndexCard> card_list_info;
        IndexCard _CurCard;
        /// <summary>
        /// Setting it runs UpdateCardViewer, which builds a page only when DetailWatch is not on
        /// the canvas, then refreshes the end flags.
        /// </summary>
        public IndexCard CurCard
        {
            get { return _CurCard; }
            set
            {
                _CurCard = value;
                UpdateCardViewer();
            }
        }
        private DockPanel dock;
        /// <summary>
        /// Taken from SizeChanged and used as the slide distance; it stays 0 until the canvas has
        /// been measured.
        /// </summary>
        private double canvasWid;
        Label nextIndex;
        Label lastIndex;
        UIElement parent;
        /// <summary>
        /// leftIsOver and rightIsOver mark that the first or the last card is shown; a click on
        /// that side then returns at once.
        /// </summary>
        bool leftIsOver = false;
        bool rightIsOver = false;
        int index = 0;
        public event ReturnButtonClick returnClick;
        public event SetUpHappended setUpHappended;

        /// <summary>
        /// Empties the canvas and both page stacks and forgets the current card, so the next
        /// CurCard assignment builds a fresh page.
        /// </summary>
        public void ClearChildren()
        {
            canvas.Children.Clear();
            factory.Dispose();
            recovery.Dispose();
            _CurCard = null;
            Index = 0;
            DetailWatch = null;
        }

        /// <summary>
        /// False from the start of a slide until its Completed handler runs, so a second click
        /// cannot start an overlapping animation.
        /// </summary>
        bool isCanMove = true;
        /// <summary>
        /// Builds a dock with the canvas on top and a bar at the bottom holding the last and next
        /// labels; no page appears until CurCard is set.
        /// </summary>
        public IndexDetailWatchLayout(List<IndexCard> cardinfoList, UIElement window, SetUpHappended setUpHappended, ReturnButtonClick returnClick)
        {
            parent = window;
            dock = new DockPanel();
            canvas = new Canvas()
            {
                MinHeight=580,
                ClipToBounds = true,
            };
            factory = new UICollectionGen();
            recovery = new UICollectionGen();
            dock.AddChild(canvas, Dock.Top);
            Content = dock;
            lastIndex = new Label()
            {
                Name = "last",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment= HorizontalAlignment.Center,
            };
            lastIndex.SetForegroundKey(BrushKeys.C2);
            lastIndex.set_ui_text("IndexManager.LastIndex");
            lastIndex.PreviewMouseLeftButtonDown += LastIndex_PreviewMouseLeftButtonDown;
            nextIndex = new Label()
            {
                Name = "next",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            nextIndex.SetForegroundKey(BrushKeys.C2);
            nextIndex.set_ui_text("IndexManager.NextIndex");
            nextIndex.PreviewMouseLeftButtonDown += NextIndex_PreviewMouseLeftButtonDown;
            DockPanel bid = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(8, 10, 8, 10),
            };
            bid.AddChild(lastIndex, Dock.Left);
            bid.AddChild(nextIndex, Dock.Right);
            dock.AddChild(bid, Dock.Bottom);
            card_list_info = cardinfoList;
            canvas.SizeChanged += delegate (object sender, SizeChangedEventArgs e) { canvasWid = e.NewSize.Width; };
            this.setUpHappended = setUpHappended;
            this.returnClick = returnClick;
        }
        /// <summary>
        /// The getter returns the position of CurCard in card_list_info, or -1 when CurCard is null
        /// or absent; the private setter only stores into index, which the getter does not read.
        /// </summary>
        public int Index
        {
            private set { index = value; }
            get
            {
                return card_list_info.IndexOf(CurCard);
            }
        }
        #region handle left right index card replace action
        /// <summary>
        /// Example with three cards at Index 1 and an empty factory: ObjectGenerator(2) builds a
        /// page, CurCard becomes card 2, the current page moves from 0 to -canvasWid and the new
        /// one from canvasWid to 0 over half a second.
        /// </summary>
        private void NextIndex_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (rightIsOver || !isCanMove)
            {
                return;
            }
            // A cached right-hand page is tried first; Pop returns null when the stack is empty.
            var go=(IndexDetailWatch)factory.Pop();
            if (go == null)
            {
                go = ObjectGenerator(Index + 1);
            }
            // At the last card ObjectGenerator returns null or Index + 1 equals Count, so the
            // right side is marked as over and nothing moves.
            if (go==null||Index+1 == card_list_info.Count)
            {
                (sender as Label).SetForegroundKey(BrushKeys.C2);
                rightIsOver = true;
                return;
            }
            // CurCard is assigned while DetailWatch is still the page on the canvas, so
            // UpdateCardViewer does not build a duplicate page.
            CurCard = card_list_info[Index + 1];
            DetailWatch = go;
            lastIndex.SetForegroundKey(BrushKeys.C2);
            leftIsOver = false;
            DoubleAnimation leftAni = new DoubleAnimation { From = 0, To = -canvasWid, Duration = new Duration(System.TimeSpan.FromSeconds(0.5)) };
            DoubleAnimation rightAni = new DoubleAnimation { From = canvasWid, To = 0, Duration = new Duration(System.TimeSpan.FromSeconds(0.5)) };
            canvas.Children.Add(go);
            Canvas.SetLeft(go, 0);
            Canvas.SetTop(go, 0);
            // Children[0] is the outgoing page, because the incoming one was appended after it.
            Storyboard.SetTarget(leftAni, canvas.Children[0]);
            Storyboard.SetTarget(rightAni, go);

            Storyboard.SetTargetProperty(leftAni, new PropertyPath(Canvas.LeftProperty));
            Storyboard.SetTargetProperty(rightAni, new PropertyPath(Canvas.LeftProperty));

            Storyboard story = new Storyboard();
            story.Children.Add(leftAni);
            story.Children.Add(rightAni);
            story.Completed += Story_Completed;
            story.Begin();

            isCanMove = false;
        }

        /// <summary>
        /// Mirror of the next handler: the page comes from recovery or from ObjectGenerator(Index -
        /// 1), slides in from the left, and the outgoing page ends up on factory.
        /// </summary>
        private void LastIndex_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (leftIsOver || !isCanMove)
            {
                return;
            }
            var come = (IndexDetailWatch)recovery.Pop();
            if (come == null)
            {
                come = ObjectGenerator(Index - 1);
            }
            if (come==null||Index==0)
            {
                (sender as Label).SetForegroundKey(BrushKeys.C2);
                leftIsOver = true;
                return;
            }
            CurCard = card_list_info[Index - 1];
            DetailWatch = come;
            nextIndex.SetForegroundKey(BrushKeys.C2);
            rightIsOver = false;
            DoubleAnimation leftAni = new DoubleAnimation { From = 0, To = canvasWid, Duration = new Duration(System.TimeSpan.FromSeconds(0.5)) };
            DoubleAnimation rightAni = new DoubleAnimation { From = -canvasWid, To = 0, Duration = new Duration(System.TimeSpan.FromSeconds(0.5)) };
            // Inserting at 0 leaves the outgoing page at Children[1], which the animation target
            // and Story_Completed1 both rely on.
            canvas.Children.Insert(0, come);
            Canvas.SetLeft(come, 0);
            Canvas.SetTop(come, 0);
            Storyboard.SetTarget(leftAni, canvas.Children[1]);
            Storyboard.SetTarget(rightAni, come);

            Storyboard.SetTargetProperty(leftAni, new PropertyPath(Canvas.LeftProperty));
            Storyboard.SetTargetProperty(rightAni, new PropertyPath(Canvas.LeftProperty));

            Storyboard story = new Storyboard();
            story.Children.Add(leftAni);
            story.Children.Add(rightAni);
            story.Completed += Story_Completed1;
            story.Begin();

            isCanMove = false;
        }

        /// <summary>
        /// Runs after a last slide: caches the page that moved out to the right on factory,
        /// reenables clicks and reports the move with the card's index_name and "last".
        /// </summary>
        private void Story_Completed1(object sender, EventArgs e)
        {
            // With a single child there is no outgoing page to cache.
            if (canvas.Children.Count>1)
            {
                factory.Push(canvas.Children[1]);
                canvas.Children.RemoveAt(1);
            }
            isCanMove = true;
            WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage,
                BratenorInputDevice.Mouse,
                BratenorUserInput.Single,
                BratenorBurying.Click,
                "indexstore", "all", CurCard.index_name, "last");
        }

        /// <summary>
        /// Runs after a next slide: caches the page that moved out to the left on recovery,
        /// reenables clicks and reports the move with "next".
        /// </summary>
        private void Story_Completed(object sender, EventArgs e)
        {
            if (canvas.Children.Count>1)
            {
                recovery.Push(canvas.Children[0]);
                canvas.Children.RemoveAt(0);
            }
            isCanMove = true;
            WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage,
                BratenorInputDevice.Mouse,
                BratenorUserInput.Single,
                BratenorBurying.Click,
                "indexstore", "all", CurCard.index_name, "next");
        }
        #endregion
        /// <summary>
        /// Places a new page only when DetailWatch is not on the canvas, as on the first CurCard
        /// assignment. It then sets the end flags: at Index 0 the left side is over, at the last
        /// index the right side, otherwise neither, and the first matching branch returns.
        /// </summary>
        private void UpdateCardViewer()
        {
            if (!canvas.Children.Contains(DetailWatch))
            {
                DetailWatch = new IndexDetailWatch(CurCard, parent, returnClick,setUpHappended);
                canvas.Children.Add(DetailWatch);
                Canvas.SetTop(DetailWatch, 0);
                Canvas.SetLeft(DetailWatch, 0);
            }
            if (Index == 0)
            {
                lastIndex.SetForegroundKey(BrushKeys.C2);
                leftIsOver = true;
                rightIsOver = false;
                return;
            }else if(Index + 1 == card_list_info.Count)
            {
                nextIndex.SetForegroundKey(BrushKeys.C2);
                rightIsOver = true;
                return;
            }
            lastIndex.SetForegroundKey(BrushKeys.C2);
            nextIndex.SetForegroundKey(BrushKeys.C2);
            leftIsOver = false;
            rightIsOver = false;
        }
        /// <summary>
        /// Returns a new page for the card at index, or null outside 0 to Count - 1, which the
        /// click handlers treat as the end of the list.
        /// </summary>
        public IndexDetailWatch ObjectGenerator(int index)
        {
            if (index >= card_list_info.Count || index < 0)
            {
                return null;
            }
            return new IndexDetailWatch(card_list_info[index], parent, returnClick, setUpHappended);
        }
    }
}
