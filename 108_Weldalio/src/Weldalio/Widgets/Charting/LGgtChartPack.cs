using System;
using System.Collections.Generic;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Widgets.SeriesPacks;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// The Stock Connect money charts' base: a chart that names the node its own settings are kept
    /// under.
    /// </summary>
    public class LGgtChartPack : ChartPack
    {
        /// <summary>
        /// The chart's own name in the saved settings (one per chart kind).
        /// </summary>
        public string SelfNodeName { get; set; }

        /// <summary>
        /// The chart's Stock Connect money pack (the today charts' minutes).
        /// </summary>
        public NewLGTPack lgtpack { get; set; }

        /// <summary>
        /// The view the user last chose (its "Select" setting); empty when none was saved.
        /// </summary>
        public string GetDefaultShow()
        {
            return UserConfig.Current.get_key_value(SelfNodeName + ".Select");
        }

        /// <summary>
        /// Saves one of the chart's settings in the user's config, under the chart's node.
        /// </summary>
        public void SetConfig(string key, string value)
        {
            UserConfig.Current.write_key_value(SelfNodeName + "." + key, value);
        }

        /// <summary>
        /// Draws the day's Stock Connect closure notes over the chart (HSGTSpecialTemplate's reason
        /// label), from the closure file that OffshoreFundsDrawing reads (/zx/hsgt.xml); no note
        /// clears the label, an unreadable file leaves it as it is.
        /// </summary>
        public async void DrawTempCloseMarketText()
        {
            var response = await NewProtocol.DataCenter.RequestInfoServerFileV2("/zx/hsgt.xml");
            if (response.IsBad)
            {
                return;
            }
            response.requestInfo = "hk_connect";
            var xml = new InfoServerFileReplyData(response).data;
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            List<string> reasons;
            try
            {
                reasons = OffshoreFundsDrawing.ParseReasons(xml);
            }
            catch (Exception)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() => (ChartTemplate as HSGTSpecialTemplate)?.UpdateReasonLabel(reasons.ToArray())));
        }
    }
}
