using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Table;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The mark menu in the form that hands on its own clicks (063's chart mark menu item): it asks its
    /// host for the securities when it shows and when an entry is clicked; the note entry goes to the
    /// host's note handler, the number, colour and clear entries to the tables' common mark menu service.
    /// </summary>
    public partial class CheckSettingControl
    {
        public CheckSettingControl(CheckSettingFuncType funcType) : this()
        {
            FuncType = funcType;
            PreviewMouseLeftButtonUp += OnEntryClick;
            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    TableServiceProvider.Instance.CommonMenuService?.OnMarkMenuShow(this, AskSecurities());
                }
            };
        }

        /// <summary>The menu this control serves.</summary>
        public CheckSettingFuncType FuncType { get; }

        public Func<List<Security>> GetSecuritiesHandler { get; set; }

        public Action<List<Security>> OnClickStickyNoteItem { get; set; }

        private List<Security> AskSecurities() => GetSecuritiesHandler?.Invoke() ?? new List<Security>();

        private void OnEntryClick(object sender, MouseButtonEventArgs e)
        {
            // The click lands on a part of an entry: walk up to the element that carries its check_info.
            var target = e.OriginalSource as DependencyObject;
            while (target != null && target != this && !((target as FrameworkElement)?.Tag is check_info))
            {
                target = VisualTreeHelper.GetParent(target);
            }
            if (!(target is FrameworkElement entry) || !(entry.Tag is check_info info))
            {
                return;
            }
            var securities = AskSecurities();
            if (securities.Count == 0)
            {
                return;
            }
            if (info.m_type == check_type.StickyNote_Type && OnClickStickyNoteItem != null)
            {
                OnClickStickyNoteItem(securities);
            }
            else
            {
                TableServiceProvider.Instance.CommonMenuService?.OnMarkMenuClick(this, securities, entry, null);
            }
        }
    }
}
