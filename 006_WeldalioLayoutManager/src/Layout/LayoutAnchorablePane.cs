using System;
using System.Linq;
using Weldalio.LayoutManager.Controls;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A pane: its anchorables are shown as tabs, the selected one in front.
    /// </summary>
    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>
    {
        public LayoutAnchorablePane()
        {
        }

        public LayoutAnchorablePane(LayoutAnchorable anchorable)
        {
            Children.Add(anchorable);
        }

        /// <summary>
        /// The anchorable in front: the first selected one, else the first.
        /// </summary>
        internal LayoutAnchorable SelectedContent => Children.FirstOrDefault(child => child.IsSelected) ?? Children.FirstOrDefault();

        internal void Select(LayoutAnchorable anchorable)
        {
            foreach (var child in Children)
                child.IsSelected = child == anchorable;
        }

        /// <summary>
        /// Docks a pane at this one. Inside: its anchorables join this pane as tabs, the last in
        /// front, and the emptied pane leaves the layout; so does a drop on a pane that holds only
        /// blank anchorables, which then make room. A side: the pane stands beside this one; where
        /// this pane's group runs the same way (or holds only this pane) the two share this
        /// pane's star size, else both go into a new pane group that takes this pane's place.
        /// </summary>
        public void Drop(LayoutAnchorablePane pane, DropTargetType type)
        {
            if (pane == null || pane == this)
                return;
            if (type == DropTargetType.AnchorablePaneDockInside || Children.All(child => child.IsBlank))
            {
                var blanks = Children.Where(child => child.IsBlank).ToList();
                var moved = pane.Children.ToList();
                foreach (var anchorable in moved)
                    Children.Add(anchorable);
                foreach (var blank in blanks)
                    RemoveChild(blank);
                pane.Parent?.RemoveChild(pane);
                Select(moved.LastOrDefault());
                return;
            }

            var group = Parent as LayoutOrientableGroup ?? throw new InvalidOperationException("The target pane stands in no panel.");
            var vertical = type == DropTargetType.AnchorablePaneDockTop || type == DropTargetType.AnchorablePaneDockBottom;
            var before = type == DropTargetType.AnchorablePaneDockLeft || type == DropTargetType.AnchorablePaneDockTop;
            pane.Parent?.RemoveChild(pane);
            var index = group.IndexOfChild(this);
            if (group.IsVertical == vertical || group.ChildrenCount == 1)
            {
                group.SetVertical(vertical);
                var own = vertical ? DockHeightLength : DockWidthLength;
                var share = own.IsStar ? new DockLength(own.Value / 2, DockLength.Star) : own;
                if (vertical)
                {
                    SetDockHeight(share);
                    pane.DockHeightLength = share;
                    pane.DockWidthLength = DockWidthLength;
                }
                else
                {
                    SetDockWidth(share);
                    pane.DockWidthLength = share;
                    pane.DockHeightLength = DockHeightLength;
                }
                group.InsertChildAt(before ? index : index + 1, pane);
                return;
            }

            var wrapper = new LayoutAnchorablePaneGroup { IsVertical = vertical };
            wrapper.DockWidthLength = DockWidthLength;
            wrapper.DockHeightLength = DockHeightLength;
            group.RemoveChild(this);
            DockWidthLength = DockHeightLength = DockLength.OneStar;
            pane.DockWidthLength = pane.DockHeightLength = DockLength.OneStar;
            wrapper.Children.Add(before ? pane : this);
            wrapper.Children.Add(before ? this : pane);
            group.InsertChildAt(index, wrapper);
        }
    }
}
