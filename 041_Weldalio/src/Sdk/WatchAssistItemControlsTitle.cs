/*
 * Groups a titled set of watch-assist controls and special controls and converts them to and from
 * a WatchAssistItemControlsTitle XML element whose children are the controls' own elements. Export
 * writes the title attributes and then delegates each child to its own ExportConfig. ImportConfig
 * rebuilds both lists from the child elements in document order, while ImportMergedConfig pairs
 * default and user children by their Identity attribute and lets each child merge its own pair.
 * Setters raise IsUpdated, but the import methods do not.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk.Config;
using System.Xml.Linq;
using System.Linq;
using Weldalio.Context.Interface;

namespace Weldalio.Sdk
{
    public class WatchAssistItemControlsTitle : DynamicParameterBase, IConfig<XElement>
    {
        private string _identity;

        public string Identity
        {
            get => _identity;
            set
            {
                _identity = value;
                IsUpdated = true;
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                IsUpdated = true;
            }
        }

        private List<WatchAssistControl> _watchAssistControls;
        public List<WatchAssistControl> WatchAssistControls
        {
            get => _watchAssistControls;
            set
            {
                _watchAssistControls = value;
                IsUpdated = true;
            }
        }

        private List<WatchAssistSpecialControl> _watchAssistSpecialControls;
        public List<WatchAssistSpecialControl> WatchAssistSpecialControls
        {
            get => _watchAssistSpecialControls;
            set
            {
                _watchAssistSpecialControls = value;
                IsUpdated = true;
            }
        }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// Standard controls are written before special controls. Both lists must be non-null here,
        /// which holds after either import method or after both setters have been given lists.
        /// </summary>
        public XElement ExportConfig()
        {
            var xe = new XElement("WatchAssistItemControlsTitle",
                new XAttribute("Identity", Identity),
                new XAttribute("Name", Name),
                new XAttribute("Title", Title)
                );

            foreach (var c in _watchAssistControls)
            {
                xe.Add(c.ExportConfig());
            }
            foreach (var c in _watchAssistSpecialControls)
            {
                xe.Add(c.ExportConfig());
            }
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            // Each import replaces the lists with new ones rather than appending, so importing
            // twice does not duplicate controls.
            _watchAssistControls = new List<WatchAssistControl>();
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _title = xe.Attribute("Title").Value;

            // Only direct children named WatchAssistControl are read, in document order; each is
            // parsed by its own ImportConfig, so one child missing a required attribute makes the
            // whole import throw.
            var targetItemXmls = xe.Elements("WatchAssistControl");
            foreach (var item in targetItemXmls)
            {
                var watchAssistControls = new WatchAssistControl();
                watchAssistControls.ImportConfig(item);
                _watchAssistControls.Add(watchAssistControls);
            }
            _watchAssistSpecialControls = new List<WatchAssistSpecialControl>();
            targetItemXmls = xe.Elements("WatchAssistSpecialControl");
            foreach (var item in targetItemXmls)
            {
                var watchAssistSpecialControl = new WatchAssistSpecialControl();
                watchAssistSpecialControl.ImportConfig(item);
                _watchAssistSpecialControls.Add(watchAssistSpecialControl);
            }
        }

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

            _watchAssistControls = new List<WatchAssistControl>();
            _watchAssistSpecialControls = new List<WatchAssistSpecialControl>();

            // Here the title's own attributes come from the user element, which must carry
            // Identity, Name and Title.
            _identity = xe_user.Attribute("Identity").Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name").Value ?? xe_default.Attribute("Name").Value;
            _title = xe_user.Attribute("Title").Value ?? xe_default.Attribute("Title").Value;


            // Keys are the Identity values of the default children followed by those of the user
            // children, and Distinct keeps first occurrences. The merged list therefore holds
            // default controls in default order with user-only controls appended. Example: default
            // A, B and user B, C give A from the default alone, B merged, and C from the user
            // alone.
            var targetItemXmls_def = xe_default.Elements("WatchAssistControl").ToList();
            targetItemXmls_def.AddRange(xe_user.Elements("WatchAssistControl"));
            foreach (var key in targetItemXmls_def.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var watchAssistControls = new WatchAssistControl();
                // FirstOrDefault takes the first child with the key, so a duplicated Identity
                // within one file contributes only its first element; every child in either file
                // must have an Identity attribute or these lookups throw.
                var targetItemXml_user = xe_user.Elements("WatchAssistControl").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var targetItemXml_def = xe_default.Elements("WatchAssistControl").FirstOrDefault(e => e.Attribute("Identity").Value == key);

                // A null user element means the control exists only in the default and is imported
                // unchanged. A control found only in the user file gets a null default and is
                // imported from the user element alone.
                watchAssistControls.ImportMergedConfig(targetItemXml_def, targetItemXml_user);
                _watchAssistControls.Add(watchAssistControls);
            }

            var targetItemXmls_def2 = xe_default.Elements("WatchAssistSpecialControl").ToList();
            targetItemXmls_def2.AddRange(xe_user.Elements("WatchAssistSpecialControl"));
            // Special controls are keyed, ordered and merged the same way, independently of the
            // standard controls, so the same Identity may appear in both lists.
            foreach (var key in targetItemXmls_def2.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var watchAssistSpecialControl = new WatchAssistSpecialControl();
                var targetItemXml_user = xe_user.Elements("WatchAssistSpecialControl").FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var targetItemXml_def = xe_default.Elements("WatchAssistSpecialControl").FirstOrDefault(e => e.Attribute("Identity").Value == key);

                watchAssistSpecialControl.ImportMergedConfig(targetItemXml_def, targetItemXml_user);
                _watchAssistSpecialControls.Add(watchAssistSpecialControl);
            }
        }
    }
}
