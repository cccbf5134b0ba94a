using Weldalio.Common.CommonDataSource;
using Weldalio.Converters.Json;
using Weldalio.Api.DataModel;
using Weldalio.Api.Functions;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Generic;
using Weldalio.Plugin;
using Weldalio.PluginManager;
using Weldalio.Script.BasicType;
using Weldalio.Script.BasicType.WeldalioIndex;
using Weldalio.Widgets.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using System.Windows;
using static Weldalio.Plugins.Telsatix.TelsatixData;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Plugins;
using Weldalio.Core.Common;
using Weldalio.DataVisualization.DataSourceProvider;

namespace Weldalio.Plugins
{
    public partial class CloudData
    {
        /// <summary>
        /// Fixed endpoint for the single-stock heatmap query. As a const it is built into the
        /// assembly, so pointing at another service needs a rebuild. Other CloudData partial files
        /// share it.
        /// </summary>
        private const string url = "https://quotes-cloud.example/accelerate/telsatix-query-cache/heatmap-stock/v1/get";
    }
}
