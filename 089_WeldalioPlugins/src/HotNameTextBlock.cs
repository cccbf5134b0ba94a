/*
 * Shows a localized name for either a security or a block. Setting Block to anything other than
 * the industry type shows that block's own name at once. For the industry type, or when only a
 * security is set, the text is the security's security_name field, read from the data pool or else
 * requested from the data center. Color-scheme theme changes arrive through the weak event
 * listener and rerun the same lookup while the control is visible.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.UI.Theme;
using System;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.UI;
using System.Collections.Generic;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ISecuritySettable = Weldalio.Context.ISecuritySettable;

namespace Weldalio.Plugins
{

    public class HotNameTextBlock : Hotnametext, ISecuritySettable, IGroupable, ISecondCastGroup,IWeakEventListener,IBlockSettable
    {
        /// <summary>
        /// Current security; it holds only null or a security from the accepted markets.
        /// </summary>
        Security _se;

        Block _block;
        public WidgetGroup SecondCastGroup { get; set; } = WidgetGroups.Standalone;
        public WidgetGroup CastGroup { get; set; } = WidgetGroups.InLayout;

        public HotNameTextBlock()
        {
            // Color-scheme changes are delivered to ReceiveWeakEvent below.
            ThemeEventManager.AddListener(Theme.ColorSchemes, this);
        }
        public Security Security
        {
            get
            {
                return _se;
            }
            set
            {
                // Only securities from the three listed index and industry markets are accepted;
                // anything else, or the same security again, leaves the text unchanged. A null
                // security is stored without a name lookup.
                if (_se == value || (value != null && !value.Market.IsOneOf(new Market[] { Markets.JalsavanIndex, Markets.JalsavanTreeIndustry ,Markets.HongkongJalsavanIndex})))
                {
                    return;
                }
                _se = value;
                doSecurityRequestAsync();
            }
        }

        public Block Block {
            get {
                return _block;
            }
            set {
                // IsBad is read from value, so a null block cannot be assigned here; bad blocks
                // and repeats leave everything unchanged.
                if (value.IsBad || _block == value)
                { 
                    return; 
                }
                _block = value;

                // Only the industry type defers to the security's name; any other block shows its
                // own localized name and sends no request.
                if(_block != Blocks.industry_type)
                {
                    this.Text = Languages.GetCurrentLanguageText(_block.name);
                    return;
                }

                doSecurityRequestAsync();
            }
        }


        private async Task doSecurityRequestAsync()
        {
            // Nothing happens for a null or bad security.
            if (!Security.IsNullOrBad(_se))
            {
                // Checks the cached pool value first; only on a miss does it request the name
                // field alone, reading the reply through RealtimeReplyDataWithCache.
                var value = DataPool.GetValue(_se, QuoteFields.security_name);
                if (value == null)
                {
                    var rep = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { this.Security }, new List<QuoteField> { QuoteFields.security_name });
                    var response = new RealtimeReplyDataWithCache(rep, new List<QuoteField> { QuoteFields.security_name });
                    // If the reply lacks this security, value stays null and the text is not
                    // changed.
                    if (response.Data != null && response.Data.ContainsKey(this.Security))
                    {
                        value = response.Data[this.Security][QuoteFields.security_name].ValueAsString();
                    }
                }
                // Text is written only when no block is set or the block is the industry type, so
                // a name that arrives after another block was chosen does not overwrite that
                // block's name.
                if (value is string && (_block == default(Block) || _block == Blocks.industry_type))
                {
                   this.Text = Languages.GetCurrentLanguageText(value as string);
                }
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            try
            {
                // Hidden controls skip the refresh; the event is reported as handled in every
                // case.
                if (this.IsVisible)
                {
                    this.doSecurityRequestAsync();
                }
            }
            catch (Exception)
            {
            }
            return true;
        }
    }
}
