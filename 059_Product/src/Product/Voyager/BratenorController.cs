using Weldalio.Sdk;
using Weldalio.Sdk.Bratenor;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.ModuleModel.Layout;
using System.Windows;
using Product.Voyager.BRATENOR;
using Weldalio.Tool;

namespace Product.Voyager
{
    /// <summary>
    /// Starts tracking of draw line status.
    /// </summary>
    class BratenorController
    {
        public static void Start()
        {
            DrawlineStatusBratenor.Track();
        }
    }
}
