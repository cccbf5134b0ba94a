/*
 * Builds an editable navigation panel from the IClawEntry context interface when the control first
 * loads, and exposes whether it changed and a way to save it. Each top-level entry becomes a
 * group. An entry with sub-entries gets one child group per sub-entry; otherwise its own leaves
 * load directly. Leaves come from selected items, which are visible, and unselected items, which
 * are hidden and not draggable.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk.Config;

public class EntrySettingControl : UserControl
{
    private NavPanelControl _navPanel;
    /// <summary>
    /// LoadEntry() sets this before the ref overload reads it, and the ref overload uses it to
    /// decide which leaves can be deleted or moved out.
    /// </summary>
    private string _clawEntryPrefix;

    public EntrySettingControl()
    {
        Loaded += OnLoaded;
    }

    private void LoadEntry(bool isDefault = false)
    {
        // The groups are replaced rather than cleared, so each build starts from an empty list.
        _navPanel.Groups = new ObservableCollection<NavGroupItem>();

        var clawEntryContext = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>();
        _clawEntryPrefix = clawEntryContext.ClawEntryPrefix;

        // isDefault selects the default entry set instead of the current one. A null or empty
        // result leaves the panel with no groups.
        var allEntries = isDefault ? clawEntryContext?.GetDefaultEntries() : clawEntryContext.GetAllEntries();
        if (allEntries == null || !allEntries.Any())
        {
            return;
        }

        foreach (var entry in allEntries)
        {
            // Only entries whose id starts with the prefix can be deleted.
            var canDelete = entry.UniqueId.StartsWith(_clawEntryPrefix);

            // The favourites page is pinned: it can be neither dragged nor hidden.
            var group = new NavGroupItem
            {
                IsVisible = entry.IsVisible,
                UniqueId = entry.UniqueId,
                CanDrag = entry.UniqueId != PageNames.FavouritesPage,
                CanHide = entry.UniqueId != PageNames.FavouritesPage,
                CanDelete = canDelete,
                Title = entry.Key
            };

            if (entry.SubEntries != null && entry.SubEntries.Any())
            {
                foreach (var sub in entry.SubEntries)
                {
                    var subGroup = new NavGroupItem
                    {
                        IsVisible = sub.IsVisible,
                        CanDrag = true,
                        CanHide = true,
                        UniqueId = sub.UniqueId,
                        Title = sub.Key
                    };

                    // A sub-group is kept only if its entry collection was found. The parent group
                    // is still added even when none of its sub-groups load.
                    if (LoadEntry(ref subGroup, isDefault))
                    {
                        group.Children.Add(subGroup);
                    }
                }
            }
            else if (!LoadEntry(ref group, isDefault))
            {
                // A plain entry whose collection is not found is skipped entirely.
                continue;
            }

            _navPanel.Groups.Add(group);
        }
    }

    private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // Unsubscribing means the panel is built only once, even if the control is loaded again
        // later.
        Loaded -= OnLoaded;
        _navPanel = new NavPanelControl();
        LoadEntry();
        Content = _navPanel;
    }

    private bool LoadEntry(ref NavGroupItem group, bool isDefault)
    {
        var clawEntry = WeldalioContextHelper.WeldalioContext?.GetInterface<IClawEntry>();
        var entryCollection = isDefault
            ? clawEntry?.GetDefaultEntryConfig(group.UniqueId)
            : clawEntry?.GetEntryCollectionByEntryName(group.UniqueId);

        if (entryCollection == null) return false;

        // Selected leaves go in before unselected ones, so the hidden leaves form the tail of
        // Children that ProtectedTailCount counts.
        foreach (var item in entryCollection.SelectedItemKey)
        {
            if (!item.IsPreview)
            {
                group.Children.Add(new NavLeafItem
                {
                    Tag = item,
                    UniqueId = item.Name,
                    Title = item.FullName,
                    IsVisible = true,
                    CanMoveOut = item.Name.StartsWith(_clawEntryPrefix),
                    CanDelete = item.Name.StartsWith(_clawEntryPrefix)
                });
            }
        }

        foreach (var item in entryCollection.UnselectedItemKey)
        {
            if (!item.IsPreview)
            {
                group.Children.Add(new NavLeafItem
                {
                    Tag = item,
                    UniqueId = item.Name,
                    Title = item.FullName,
                    IsVisible = false,
                    IsDraggable = false,
                    CanMoveOut = item.Name.StartsWith(_clawEntryPrefix),
                    CanDelete = item.Name.StartsWith(_clawEntryPrefix)
                });
            }
        }

        // Equals the number of unselected items that are not previews, so it matches
        // the hidden leaves actually added.
        group.ProtectedTailCount = entryCollection.UnselectedItemKey.Count(i => !i.IsPreview);
        return true;
    }

    /// <summary>
    /// This needs the control to have loaded first, because the panel is only created in OnLoaded.
    /// </summary>
    public bool IsChange => _navPanel.IsChanged;

    public void SaveClawEntrie() => _navPanel.SaveEntry();
}
