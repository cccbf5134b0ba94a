/*
 * Exposes a module that MEF finds through its export and that is keyed by the SecurityList key; it
 * builds a SecurityListWidget tied to itself, beside a plain holder of size and visible-range
 * numbers.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Weldalio.Sdk.ModuleModel;

namespace Module.SecurityList
{
    /// <summary>
    /// MEF composition can supply this class wherever a ViewableModule is imported.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class SecurityListModule : ViewableModule
    {
        // Delaration the unique module key.
        public override ModuleKey key
        {
            get { return InternalKeys.SecurityList; }
        }

        public SecurityListModule()
        {
        }

        public override Widget CreateWidget()
        {
            // Each call makes a new widget and hands it this module.
            return new SecurityListWidget(this);
        }
    }

    public class security_list_base_infomation
    {
        public double width;
        public double height;

        public double view_width;

        public int visible_begin;

        public int visible_count;

        public int total_count;

        public security_list_base_infomation()
        {
        }
    }
}
