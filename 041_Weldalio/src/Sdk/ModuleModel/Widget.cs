using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A screen part made by a ViewableModule. A widget shows its default layout (or whatever
    /// child it sets itself), feeds data while it is visible, joins a link group for security
    /// casting, and passes the weak events it listens to (theme, language, font) on to itself as
    /// an IWeekEventListenerNode.
    /// </summary>
    public class Widget : Border, IWeakEventListener, ILogicSealMember, IGroupable, IMarketChanged, IDisposable
    {
        /// <summary>
        /// The resource key of the brush a widget's default layout is painted with.
        /// </summary>
        public const string ModuleBackgroundKey = "Brush.Module";

        private WidgetLayout _default_layout;
        private bool _is_logic_seal_member;

        /// <summary>
        /// The background follows the resource under this key (the subclasses call it bare).
        /// </summary>
        public void SetBackgroundKey(string background_key)
        {
            SetResourceReference(BackgroundProperty, background_key);
        }

        public Widget()
        {
            Loaded += OnWidgetLoaded;
            IsVisibleChanged += OnWidgetVisibleChanged;
        }

        public Widget(ViewableModule parent_module)
            : this()
        {
            ParentModule = parent_module;
            if (parent_module != null)
                WidgetKey = parent_module.WidgetKey;
        }

        /// <summary>
        /// The module that made this widget.
        /// </summary>
        public ViewableModule ParentModule { get; set; }

        /// <summary>
        /// The key of the module kind this widget belongs to, used to save and restore layouts.
        /// </summary>
        public ModuleKey WidgetKey { get; set; }

        /// <summary>
        /// The element in which this widget looks for the widgets it casts securities to: its
        /// own layout unless set otherwise.
        /// </summary>
        public DependencyObject ParentModuleGroupObject
        {
            get => _parent_module_group_object ?? (DependencyObject)ParentLayout ?? this;
            set => _parent_module_group_object = value;
        }
        private DependencyObject _parent_module_group_object;

        /// <summary>
        /// The nearest layout that holds this widget, or null.
        /// </summary>
        public WidgetLayout ParentLayout => WidgetLayout.Of(this);

        public WidgetGroup CastGroup { get; set; } = WidgetGroups.InLayout;

        public WidgetGroupType CastGroupType { get; set; }

        /// <summary>
        /// Further groups this widget casts its security to, besides CastGroup; null for none.
        /// </summary>
        public List<WidgetGroup> CastGroups { get; set; }

        /// <summary>
        /// Where the widget is shown, set by the page that places it ("1" the stock side bar, "2" the
        /// overall ranking); the widget reads it to tell its usage actions apart.
        /// </summary>
        public string flag { get; set; }

        /// <summary>
        /// A widget shown inside another widget; it takes its parent's background instead of
        /// painting its own.
        /// </summary>
        public bool IsChildWidget { get; set; }

        /// <summary>
        /// Whether the default layout paints the module background.
        /// </summary>
        public bool IsLayoutBackgroundEnabled { get; set; } = true;

        /// <summary>
        /// A sealed member hides its own children from searches of the logical tree.
        /// </summary>
        public virtual bool isLogicSealMember
        {
            get => _is_logic_seal_member;
            set => _is_logic_seal_member = value;
        }

        /// <summary>
        /// The window that hosts this widget, or null before it is shown.
        /// </summary>
        public Window ParentWindow => Window.GetWindow(this);

        /// <summary>
        /// What the widget shows: an element becomes its child, any other value is shown through a
        /// content presenter.
        /// </summary>
        public object Content
        {
            get => Child is ContentPresenter presenter && presenter.Tag == ContentPresenterTag ? presenter.Content : Child;
            set => Child = value as UIElement ?? (value == null ? null : new ContentPresenter { Content = value, Tag = ContentPresenterTag });
        }

        private static readonly object ContentPresenterTag = new object();

        #region layout

        /// <summary>
        /// Builds the layout the widget shows when it has not set a child of its own; null when
        /// the widget builds its content itself.
        /// </summary>
        public virtual WidgetLayout CreateDefaultLayout()
        {
            return null;
        }

        /// <summary>
        /// The default layout, built once on first use.
        /// </summary>
        public WidgetLayout GetDefaultLayout()
        {
            return _default_layout ?? (_default_layout = CreateDefaultLayout());
        }

        /// <summary>
        /// Builds the controller shown in the widget's layout.
        /// </summary>
        public virtual WidgetController CreateController()
        {
            return new WidgetController(this);
        }

        /// <summary>
        /// Called once before the default layout is attached, for widgets that build visual
        /// parts lazily.
        /// </summary>
        protected virtual void InitVisualTemplate()
        {
        }

        private void OnWidgetLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnWidgetLoaded;
            if (Child == null)
            {
                InitVisualTemplate();
                var layout = GetDefaultLayout();
                if (layout != null && layout.Parent == null)
                {
                    if (IsLayoutBackgroundEnabled && !IsChildWidget)
                        layout.SetResourceReference(BackgroundProperty, ModuleBackgroundKey);
                    Child = layout;
                }
            }
        }

        #endregion

        #region data feed

        /// <summary>
        /// Starts requests and subscriptions; called when the widget becomes visible.
        /// </summary>
        public virtual void StartDataFeed()
        {
        }

        /// <summary>
        /// Stops what StartDataFeed started; called when the widget is hidden.
        /// </summary>
        public virtual void StopDataFeed()
        {
        }

        public virtual void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }

        /// <summary>
        /// Told when the market data of a market changes (its trading day, its list).
        /// </summary>
        public virtual void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Subscriptions held only while the widget is visible.
        /// </summary>
        public virtual void SubscribeWhenVisible()
        {
        }

        public virtual void UnSubscribeWhenDisvisible()
        {
        }

        private void OnWidgetVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                SubscribeWhenVisible();
                StartDataFeed();
            }
            else
            {
                StopDataFeed();
                UnSubscribeWhenDisvisible();
            }
        }

        #endregion

        /// <summary>
        /// Hands the security to the other widgets of this widget's link groups (CastGroup and
        /// CastGroups) within ParentModuleGroupObject. A widget in no group casts nothing.
        /// </summary>
        public virtual void cast_security(Security security)
        {
            if (CastGroup == WidgetGroups.NoGroup)
                return;
            foreach (var settable in LogicTreeHelpers.FindLogicWigetChildren<ISecuritySettable>(ParentModuleGroupObject))
            {
                if (ReferenceEquals(settable, this) || !(settable is IGroupable groupable))
                    continue;
                if (groupable.CastGroup == CastGroup || (CastGroups != null && CastGroups.Contains(groupable.CastGroup)))
                    settable.Security = security;
            }
        }

        /// <summary>
        /// Passes a weak event on to this widget when it is an IWeekEventListenerNode.
        /// </summary>
        public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return this is IWeekEventListenerNode node && node.ForwardWeakEvent(managerType, sender, e);
        }

        public virtual void Dispose()
        {
            StopDataFeed();
            UnSubscribeWhenDisvisible();
        }
    }
}
