/*
 * Gives the CloudData class one fixed endpoint address, set at compile time.
 */
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Plugins;
using Weldalio.Core.Common;

namespace Weldalio.Plugins
{
    public partial class CloudData
    {
        /// <summary>
        /// Being a private const, this address cannot change at run time and is visible only inside
        /// CloudData.
        /// </summary>
        private const string url = "https://quotes-cloud.example/accelerate/telsatix-query-cache/heatmap-stock/v1/get";
    }
}
