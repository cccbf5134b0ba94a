/*
 * Starts tracking by delegating to DrawlineStatusBratenor.Track; the class holds no state of its
 * own.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using System.Windows;
using Product.Voyager.BRATENOR;
using Weldalio.Tool;

namespace Product.Voyager
{
    class BratenorController
    {
        public static void Start()
        {
            DrawlineStatusBratenor.Track();
        }
    }
}
