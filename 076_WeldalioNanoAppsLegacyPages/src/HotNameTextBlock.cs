/*
 * Shows a security's display name as text and keeps it current. Setting Security stores the value
 * and starts an async lookup. The lookup reads the name from DataPool first, falls back to a
 * cached real-time request, and writes the localized text into Text. The constructor registers the
 * control with ThemeEventManager for color-scheme changes, and each such event reruns the same
 * lookup while the control is visible. The control also reports a fixed InLayout cast group and
 * keeps a settable second cast group.
 */
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class HotNameTextBlock : Hotnametext, ISecuritySettable, IGroupable, ISecondCastGroup, System.Windows.IWeakEventListener
    {
        private Security _se;

        /// <summary>
        /// Registration happens once per instance; from then on the manager calls ReceiveWeakEvent
        /// below for each color-scheme change.
        /// </summary>
        public HotNameTextBlock()
        {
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
                // Accepts only a new security in the JalsavanIndex or HongkongJalsavanIndex market; a
                // repeated or other-market value is ignored and keeps the old name, and a null
                // value is stored without a name lookup.
                if (!(_se == value || (value != null && !value.Market.IsOneOf(Markets.JalsavanIndex, Markets.HongkongJalsavanIndex))))
                {
                    _se = value;
                    // Not awaited, so the setter returns before the name arrives and any exception
                    // in the task goes unobserved here.
                    doSecurityRequestAsync();
                }
            }
        }

        /// <summary>
        /// A failed or empty lookup never clears Text, so the previous name stays shown until a
        /// string result arrives.
        /// </summary>
        private async Task doSecurityRequestAsync()
        {
            if (!Security.IsNullOrBad(_se))
            {
                object val = DataPool.GetValue(_se, QuoteFields.security_name);
                if (val == null)
                {
                    // The request and the key check after it both read Security, which returns _se
                    // at the moment each line runs.
                    DataResponseV2WithCacheInfo res = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(
                        new List<Security> { Security },
                        new List<QuoteField> { QuoteFields.security_name });
                    var r = new RealtimeReplyDataWithCache(res, new List<QuoteField> { QuoteFields.security_name });
                    if (r.Data != null && r.Data.ContainsKey(Security))
                    {
                        val = r.Data[Security][QuoteFields.security_name].ValueAsString();
                    }
                }
                // The pattern is false for null or for a non-string DataPool value, and Text is
                // then left unchanged.
                if (val is string str)
                {
                    Text = Theme.Languages.GetCurrentLanguageText(str);
                }
            }
        }

        /// <summary>
        /// Starts as Standalone until a caller assigns another group through SecondCastGroup.
        /// </summary>
        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;

        public WidgetGroup SecondCastGroup
        {
            get
            {
                return _SecondCastGroup;
            }

            set
            {
                _SecondCastGroup = value;
            }
        }

        /// <summary>
        /// The getter always returns InLayout and the setter discards whatever it is given.
        /// </summary>
        public WidgetGroup CastGroup
        {
            get
            {
                return WidgetGroups.InLayout;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns true whether or not the refresh ran; hidden controls skip the refresh, and
        /// exceptions thrown before the first await are swallowed.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    _ = doSecurityRequestAsync();
                }
            }
            catch (System.Exception)
            {
            }
            return true;
        }
    }
}
