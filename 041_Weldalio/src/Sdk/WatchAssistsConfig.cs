/*
 * Maps a tree of watch-assist settings to and from XML. The tree runs from the list in
 * WatchAssistsConfig to WatchAssistItems, then to WatchAssistItemParent and Checkbox, then to
 * WatchAssistItem, then to one WatchAssistItemDescription and its WatchAssistItemControlsTitle
 * entries. Each level exports its own element and calls its children's ExportConfig, and
 * ImportConfig rebuilds the lists from child elements in the same way. ImportMergedConfig combines
 * a default tree with a user tree: children are matched by their Identity attribute, and the user
 * value of each attribute wins when it is present. The import methods write the backing fields
 * directly, so they never change IsUpdated, while the public setters mark the object updated.
 */
using Weldalio.Util;
using Weldalio.Sdk.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Root of the watch-assist tree. It owns the list of item groups and creates the wrapper
    /// elements used on export.
    /// </summary>
    public class WatchAssistsConfig : IConfig<XElement>
    {
        private List<WatchAssistItems> _watchAsssistItemes;

        /// <summary>
        /// Raised only by the WatchAssistItemes setter; ImportConfig and ImportMergedConfig replace
        /// the list without touching this flag.
        /// </summary>
        public bool IsUpdated { get; set; }
        /// <summary>
        /// Assigning a new list marks the root updated, but adding to or changing the existing list
        /// does not.
        /// </summary>
        public List<WatchAssistItems> WatchAssistItemes { get { return _watchAsssistItemes; } set { _watchAsssistItemes = value; IsUpdated = true; } }

        /// <summary>
        /// Produces WatchAssistsUserConfig &gt; WatchAssistsConfig &gt; one element per group, in
        /// list order. The list must already be set by an import or the setter, or the foreach
        /// throws on null.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement Wrapper = new XElement("WatchAssistsUserConfig");
            XElement xe = new XElement("WatchAssistsConfig");
            foreach (WatchAssistItems o in _watchAsssistItemes)
            {
                XElement wa = o.ExportConfig();
                xe.Add(wa);
            }
            Wrapper.Add(xe);
            return Wrapper;
        }
        /// <summary>
        /// Reads WatchAssistItems elements that are direct children of xe, so the caller passes the
        /// inner WatchAssistsConfig element and not the outer wrapper that ExportConfig returns. If
        /// the wrong element is passed, the list comes back empty.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _watchAsssistItemes = new List<WatchAssistItems>();
            foreach (XElement e in xe.Elements("WatchAssistItems"))
            {
                WatchAssistItems wa = new WatchAssistItems();
                wa.ImportConfig(e);
                _watchAsssistItemes.Add(wa);
            }
        }


        /// <summary>
        /// With no user tree the defaults are imported unchanged. Otherwise each distinct Identity
        /// found in either tree becomes one group, merged from its default and user elements.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {

            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            _watchAsssistItemes = new List<WatchAssistItems>();

            // Defaults are collected first, then user elements, so the key list covers groups that
            // exist only on one side.
            var elements = new List<XElement>();
            elements.AddRange(xe_default.Elements("WatchAssistItems"));
            elements.AddRange(xe_user.Elements("WatchAssistItems"));

            // Every WatchAssistItems element here must carry an Identity attribute, or reading
            // .Value throws. Distinct collapses an Identity that appears in both trees into one
            // merge.
            foreach (var key in elements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var wa = new WatchAssistItems();
                // Only the first default element with this Identity is used; later duplicates on
                // the same side are ignored. The result is null when the group exists only in the
                // user tree.
                var default_xe = xe_default.Elements("WatchAssistItems").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                // Unlike the default lookup, this searches every child element of the user tree
                // whatever its name, and the ?. lets elements without an Identity be skipped
                // instead of throwing.
                var user_xe = xe_user.Elements().FirstOrDefault(e => e.Attribute("Identity")?.Value == key);
                wa.ImportMergedConfig(default_xe, user_xe);
                _watchAsssistItemes.Add(wa);
            }

        }
    }

    /// <summary>
    /// A named group that holds parent entries, each with its own items, plus a flat list of
    /// checkboxes.
    /// </summary>
    public class WatchAssistItems : IConfig<XElement>
    {
        private string _identity;
        private string _name;
        private List<WatchAssistItemParent> _watchAssistItemsParent;
        private List<Checkbox> _Checkboxes;
        private bool _isUpdated;

        public string Identity { get { return _identity; } set { _identity = value; IsUpdated = true; } }
        public string Name { get { return _name; } set { _name = value; IsUpdated = true; } }
        public List<WatchAssistItemParent> ItemParent { get { return _watchAssistItemsParent; } set { _watchAssistItemsParent = value; IsUpdated = true; } }
        public List<Checkbox> Checkboxes { get { return _Checkboxes; } set { _Checkboxes = value; IsUpdated = true; } }

        /// <summary>
        /// Setting true stores true without looking at the children, because || short-circuits.
        /// Setting false still stores true if any parent reports IsUpdated. The getter returns the
        /// stored value, so a child that changes after the set is not reflected until the setter
        /// runs again.
        /// </summary>
        public bool IsUpdated { get { return _isUpdated; } set { _isUpdated = value || _watchAssistItemsParent.Exists(i => i.IsUpdated == true); } }

        /// <summary>
        /// Parents are written before checkboxes. Both lists must be non-null, which holds after
        /// either import method has run.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement WatchAssist = new XElement("WatchAssistItems", new XAttribute("Name", Name), new XAttribute("Identity", Identity));

            foreach (WatchAssistItemParent o in _watchAssistItemsParent)
            {
                var waitem_parent = o.ExportConfig();
                WatchAssist.Add(waitem_parent);
            }

            foreach (Checkbox eachCheckbox in _Checkboxes)
            {
                var checkXE = eachCheckbox.ExportConfig();
                WatchAssist.Add(checkXE);
            }

            return WatchAssist;
        }
        /// <summary>
        /// Identity and Name are required attributes; a missing one makes Attribute return null and
        /// .Value throw. Both child lists are rebuilt from scratch, so an element with no children
        /// gives empty lists, not nulls.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _watchAssistItemsParent = new List<WatchAssistItemParent>();
            IEnumerable<XElement> childXe = xe.Elements("WatchAssistItemParent");
            foreach (XElement eachXE in childXe)
            {
                WatchAssistItemParent wai = new WatchAssistItemParent();
                wai.ImportConfig(eachXE);
                _watchAssistItemsParent.Add(wai);

            }

            _Checkboxes = new List<Checkbox>();
            IEnumerable<XElement> CheckXE = xe.Elements("Checkbox");
            foreach (XElement eachXE in CheckXE)
            {
                Checkbox wai = new Checkbox();
                wai.ImportConfig(eachXE);
                _Checkboxes.Add(wai);

            }
        }


        /// <summary>
        /// Handles either side missing. When both exist, scalar attributes take the user value
        /// first, and child lists are merged by Identity at the next level down.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            if (xe_default == null)
            {
                ImportConfig(xe_user);
                return;
            }

            _watchAssistItemsParent = new List<WatchAssistItemParent>();
            _Checkboxes = new List<Checkbox>();

            // Example: user <WatchAssistItems Identity="g1"/> with a default Name "Group" keeps
            // Identity "g1" from the user and takes Name "Group" from the default.
            _identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;

            // Parent keys come from default then user elements. Each key is merged once, with
            // either side possibly null when only one tree holds it.
            var wap_elements = xe_default.Elements("WatchAssistItemParent").ToList();
            wap_elements.AddRange(xe_user.Elements("WatchAssistItemParent"));

            //otherwise, merge the config
            foreach (var key in wap_elements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var wa = new WatchAssistItemParent();
                var user_xe = xe_user.Elements("WatchAssistItemParent").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var default_xe = xe_default.Elements("WatchAssistItemParent").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                wa.ImportMergedConfig(default_xe, user_xe);
                _watchAssistItemsParent.Add(wa);
            }

            // Checkboxes are merged the same way as parents. Checkbox.ImportMergedConfig does not
            // check for a null default, so a user-only checkbox is read from the user element's
            // attributes alone.
            var ce_elements = xe_default.Elements("Checkbox").ToList();
            ce_elements.AddRange(xe_user.Elements("Checkbox"));

            //otherwise, merge the config
            foreach (var key in ce_elements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var check = new Checkbox();
                var user_xe = xe_user.Elements("Checkbox").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var default_xe = xe_default.Elements("Checkbox").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                check.ImportMergedConfig(default_xe, user_xe);
                _Checkboxes.Add(check);
            }

        }


    }


    /// <summary>
    /// A single named on/off option that belongs to a group.
    /// </summary>
    public class Checkbox : IConfig<XElement>
    {
        private string _identity;
        private string _name;
        private bool _isChecked;

        public string Identity { get { return _identity; } set { _identity = value; IsUpdated = true; } }
        public string Name { get { return _name; } set { _name = value; IsUpdated = true; } }
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; IsUpdated = true; } }

        /// <summary>
        /// A plain flag, set true by every property setter and never reset by this class.
        /// </summary>
        public bool IsUpdated { get; set; }

        /// <summary>
        /// XAttribute writes the bool as "true" or "false", which the case-insensitive comparison
        /// in ImportConfig reads back unchanged.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement xe = new XElement("Checkbox",
                new XAttribute("Identity", Identity),
                new XAttribute("Name", Name),
                new XAttribute("IsChecked", IsChecked)
              );
            return xe;
        }
        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            // Only the text "true" in any letter case gives true. For example, "True" reads as
            // true, while "1" or "yes" reads as false.
            _isChecked = xe.Attribute("IsChecked").Value.ToLower() == "true" ? true : false;
        }
        /// <summary>
        /// With no user element the default is imported as is. Otherwise each of the three
        /// attributes is taken from the user when present and from the default when not.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            _identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
            // The value is lowercased before the comparison on either path. A user "TRUE"
            // overrides a default "false" and gives true.
            _isChecked = (xe_user.Attribute("IsChecked")?.Value.ToLower() ?? xe_default.Attribute("IsChecked").Value.ToLower()) == "true" ? true : false;
        }
    }


    /// <summary>
    /// A checkable parent entry that holds a list of WatchAssistItem children and also stores a
    /// half-checked flag.
    /// </summary>
    public class WatchAssistItemParent : IConfig<XElement>
    {
        private string _identity;
        private string _name;
        private bool _isChecked;
        private bool _isHalf;
        private List<WatchAssistItem> _watchAssistItems;
        private bool _isUpdated;

        public string Identity { get { return _identity; } set { _identity = value; IsUpdated = true; } }
        public string Name { get { return _name; } set { _name = value; IsUpdated = true; } }
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; IsUpdated = true; } }
        public bool IsHalf { get { return _isHalf; } set { _isHalf = value; IsUpdated = true; } }
        public List<WatchAssistItem> WatchAssistItems { get { return _watchAssistItems; } set { _watchAssistItems = value; IsUpdated = true; } }

        /// <summary>
        /// Works like the group's flag: a false assignment becomes true when any child item has
        /// IsUpdated set. A true assignment skips the child check, so it does not need the list to
        /// exist.
        /// </summary>
        public bool IsUpdated { get { return _isUpdated; } set { _isUpdated = value || _watchAssistItems.Exists(i => i.IsUpdated == true); } }

        /// <summary>
        /// Writes four attributes and then one child element per item, so the list must have been
        /// created by an import first.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement xe = new XElement("WatchAssistItemParent",
                            new XAttribute("Identity", Identity),
                            new XAttribute("Name", Name),
                            new XAttribute("IsChecked", IsChecked),
                            new XAttribute("IsHalf", IsHalf)
                            );
            foreach (var waitem in _watchAssistItems)
            {
                xe.Add(waitem.ExportConfig());
            }
            return xe;
        }
        /// <summary>
        /// The item list is created before any attribute is read. If an attribute is missing and
        /// the method throws, the object is left with an empty list and partly stale fields.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _watchAssistItems = new List<WatchAssistItem>();
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _isChecked = xe.Attribute("IsChecked").Value.ToLower() == "true" ? true : false;
            _isHalf = xe.Attribute("IsHalf").Value.ToLower() == "true" ? true : false;
            foreach (XElement each in xe.Elements("WatchAssistItem"))
            {
                WatchAssistItem wai = new WatchAssistItem();
                wai.ImportConfig(each);
                _watchAssistItems.Add(wai);
            }
        }


        /// <summary>
        /// Mirrors the group merge. One side missing means a plain import of the other; otherwise
        /// attributes prefer the user and items are matched by Identity.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {

            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            if (xe_default == null)
            {
                ImportConfig(xe_user);
                return;
            }

            _watchAssistItems = new List<WatchAssistItem>();
            _identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
            // Both flags use the same user-first choice followed by a case-insensitive "true"
            // test. A user element that only sets IsHalf keeps IsChecked from the default.
            _isChecked = (xe_user.Attribute("IsChecked")?.Value.ToLower() ?? xe_default.Attribute("IsChecked").Value.ToLower()) == "true" ? true : false;
            _isHalf = (xe_user.Attribute("IsHalf")?.Value.ToLower() ?? xe_default.Attribute("IsHalf").Value.ToLower()) == "true" ? true : false;

            // Item keys are gathered from both trees, and each merged WatchAssistItem is appended
            // once per distinct Identity.
            var wai_elements = xe_default.Elements("WatchAssistItem").ToList();
            wai_elements.AddRange(xe_user.Elements("WatchAssistItem"));

            //otherwise, merge the config
            foreach (var key in wai_elements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var wa = new WatchAssistItem();
                var user_xe = xe_user.Elements("WatchAssistItem").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var default_xe = xe_default.Elements("WatchAssistItem").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                wa.ImportMergedConfig(default_xe, user_xe);
                _watchAssistItems.Add(wa);
            }

        }

    }
    /// <summary>
    /// A leaf option with an Id attribute. It holds at most one description and a list of control
    /// titles.
    /// </summary>
    public class WatchAssistItem : IConfig<XElement>
    {
        private string _identity;
        private string _name;
        private bool _isChecked;
        private string _id;
        private WatchAssistItemDescription _watchAssistItemDescription;
        private List<WatchAssistItemControlsTitle> _watchAssistItemControlsTitle;

        public string Identity { get { return _identity; } set { _identity = value; IsUpdated = true; } }
        public string Name { get { return _name; } set { _name = value; IsUpdated = true; } }
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; IsUpdated = true; } }
        public string Id { get { return _id; } set { _id = value; IsUpdated = true; } }
        public WatchAssistItemDescription ItemDescription { get { return _watchAssistItemDescription; } set { _watchAssistItemDescription = value; IsUpdated = true; } }
        public List<WatchAssistItemControlsTitle> ControlsTitle { get { return _watchAssistItemControlsTitle; } set { _watchAssistItemControlsTitle = value; IsUpdated = true; } }
        public bool IsUpdated { get; set; }

        /// <summary>
        /// Needs _watchAssistItemDescription to be non-null. Both import paths set it to at least
        /// an empty instance, which is what makes the Identity test below safe.
        /// </summary>
        public virtual XElement ExportConfig()
        {
            XElement xe = new XElement("WatchAssistItem",
                            new XAttribute("Identity", Identity),
                            new XAttribute("Name", Name),
                            new XAttribute("Id", Id),
                            new XAttribute("IsChecked", IsChecked)
                            );
            // The description is written only when it has an Identity; the empty instance created
            // during import is skipped.
            if (_watchAssistItemDescription.Identity != null)
                xe.Add(_watchAssistItemDescription.ExportConfig());
            foreach (WatchAssistItemControlsTitle wact in _watchAssistItemControlsTitle)
            {
                xe.Add(wact.ExportConfig());
            }
            return xe;
        }
        /// <summary>
        /// Identity, Name, Id and IsChecked are required attributes. The description starts as an
        /// empty instance, so an item with no description element still exports correctly.
        /// </summary>
        public virtual void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _id = xe.Attribute("Id").Value;
            _isChecked = xe.Attribute("IsChecked").Value.ToLower() == "true" ? true : false;
            _watchAssistItemDescription = new WatchAssistItemDescription();
            _watchAssistItemControlsTitle = new List<WatchAssistItemControlsTitle>();
            // Each description element replaces the one before it, so with several elements only
            // the last one is kept.
            foreach (XElement each in xe.Elements("WatchAssistItemDescription"))
            {
                WatchAssistItemDescription wa = new WatchAssistItemDescription();
                wa.ImportConfig(each);
                _watchAssistItemDescription = wa;
            }
            foreach (XElement each in xe.Elements("WatchAssistItemControlsTitle"))
            {
                WatchAssistItemControlsTitle wa = new WatchAssistItemControlsTitle();
                wa.ImportConfig(each);
                _watchAssistItemControlsTitle.Add(wa);
            }
        }

        /// <summary>
        /// One side missing falls back to a plain import. Otherwise the four attributes prefer the
        /// user value, the description is merged by Identity, and the control titles are merged
        /// into a list.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {

            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            if (xe_default == null)
            {
                ImportConfig(xe_user);
                return;
            }

            _identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
            _id = xe_user.Attribute("Id")?.Value ?? xe_default.Attribute("Id").Value;
            _isChecked = (xe_user.Attribute("IsChecked")?.Value.ToLower() ?? xe_default.Attribute("IsChecked").Value.ToLower()) == "true" ? true : false;
            // Reset before merging, so that an item whose trees both lack a description ends with
            // the empty instance and ExportConfig skips it.
            _watchAssistItemDescription = new WatchAssistItemDescription();
            _watchAssistItemControlsTitle = new List<WatchAssistItemControlsTitle>();

            var description_elements = xe_default.Elements("WatchAssistItemDescription").ToList();
            description_elements.AddRange(xe_user.Elements("WatchAssistItemDescription"));

            // Each key overwrites the field, so only the description for the last key processed is
            // kept. For example, a default description "d1" and a user description "d2" give two
            // keys, and the item ends up holding the merge for "d2" alone.
            foreach (var key in description_elements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var wasid = new WatchAssistItemDescription();
                var user_xe = xe_user.Elements("WatchAssistItemDescription").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var default_xe = xe_default.Elements("WatchAssistItemDescription").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                wasid.ImportMergedConfig(default_xe, user_xe);
                _watchAssistItemDescription = wasid;
            }

            // Control titles are collected from the default tree first and then from the user
            // tree, and each distinct Identity is merged into the list once.
            var wict_elements = xe_default.Elements("WatchAssistItemControlsTitle").ToList();
            wict_elements.AddRange(xe_user.Elements("WatchAssistItemControlsTitle"));

            //otherwise, merge the config
            foreach (var key in wict_elements.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var watct = new WatchAssistItemControlsTitle();
                var user_xe = xe_user.Elements("WatchAssistItemControlsTitle").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var default_xe = xe_default.Elements("WatchAssistItemControlsTitle").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                watct.ImportMergedConfig(default_xe, user_xe);
                _watchAssistItemControlsTitle.Add(watct);
            }
        }

    }
    /// <summary>
    /// A text description attached to an item. Its Identity is what lets WatchAssistItem tell a
    /// real description from the empty one it creates itself.
    /// </summary>
    public class WatchAssistItemDescription : DynamicParameterBase, IConfig<XElement>
    {
        private string _identity;
        private string _description;
        private string _name;

        public string Identity { get { return _identity; } set { _identity = value; IsUpdated = true; } }
        public string Description { get { return _description; } set { _description = value; IsUpdated = true; } }
        public string Name { get { return _name; } set { _name = value; IsUpdated = true; } }
        public bool IsUpdated { get; set; }

        /// <summary>
        /// Writes Identity, Name and Description. It is only called when Identity is non-null, and
        /// Name and Description are set from the same element in both import paths.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement xe = new XElement("WatchAssistItemDescription",
              new XAttribute("Identity", Identity),
              new XAttribute("Name", Name),
              new XAttribute("Description", Description)
              );
            return xe;
        }
        /// <summary>
        /// All three attributes are required; a missing one makes .Value throw on the null that
        /// Attribute returns.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _description = xe.Attribute("Description").Value;
            _name = xe.Attribute("Name").Value;
        }
        /// <summary>
        /// This merge has no check for a null default. A description found only in the user tree
        /// therefore needs all three attributes on the user element, because a missing one would
        /// dereference the null default.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            // Each field takes the user attribute when present and falls back to the default
            // attribute of the same name otherwise.
            _identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
            _description = xe_user.Attribute("Description")?.Value ?? xe_default.Attribute("Description").Value;
            _name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
        }
    }

}
