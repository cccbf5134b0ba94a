/*
 * Loads the draw-line tool library from the folder of the executing assembly and creates its
 * objects by reflection. The file path, the loaded Assembly and each Type are resolved lazily on
 * first access and cached in static fields. The Create methods reach them inside try blocks, so a
 * missing file or type is logged and turned into a null result. The class also keeps a registry of
 * key-down handlers keyed by hash code, and only one of them at a time is attached to
 * DrawLineToolPreviewKeyDownEvent.
 */
using System;
using System.Reflection;
using System.IO;
using Weldalio.Util;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class DrawlineSDKHelper
    {
        /// <summary>
        /// File name of the library, resolved beside the executing assembly. The constants below
        /// are full type names looked up in it, and the last is the name of a static property on
        /// the init type.
        /// </summary>
        public const string DRAWLINEDLLNAME = "Weldalio.DrawLineTool.dll";
        public const string DRAWLINECONTROL = "Weldalio.DrawLineTool.UIControl.DrawLineControl";
        public const string DRAWLINECHARTFUNCTION = "Weldalio.DrawLineTool.DrawLineChartFunction";
        public const string MEASURETOOLCHARTFUNCTION = "Weldalio.DrawLineTool.MeasurementTool.MeasurementChartFuntion";
        public const string DRAWLINETOOLINIT = "Weldalio.DrawLineTool.DrawLineToolInit";
        public const string DRAWLINETOOLINITINSTANCE = "Instance";




        /// <summary>
        /// Hash code of the registration whose handler is currently attached to
        /// DrawLineToolPreviewKeyDownEvent.
        /// </summary>
        private static int _registerHashCode = 0;
        /// <summary>
        /// Every registered handler by hash code; a second registration with the same code is
        /// ignored.
        /// </summary>
        private static Dictionary<int, IDrawLineTool.PreviewKeyDown> keyDownEventDic = new Dictionary<int, IDrawLineTool.PreviewKeyDown>();


        public static Action<string> DrawLineCloudDataPushEvent { get; set; }
        public static Action NewThemeColorChangedEvent { get; set; }
        public static IDrawLineTool.PreviewKeyDown DrawLineToolPreviewKeyDownEvent { get; set; }



        static string _drawlineModulesPath = string.Empty;
        private static string DrawlineModulesPath
        {
            get
            {
                if (string.IsNullOrEmpty(_drawlineModulesPath))
                {
                    _drawlineModulesPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DRAWLINEDLLNAME);
                }
                return _drawlineModulesPath;
            }
        }

        private static Assembly _drawlineToolAssembly;
        private static Assembly DrawlineToolAssembly
        {
            get
            {
                if(_drawlineToolAssembly == null)
                {
                    // Assembly.LoadFile throws when the file is missing; callers reach this inside
                    // their try blocks, where the error is logged.
                    _drawlineToolAssembly = Assembly.LoadFile(DrawlineModulesPath);
                }
                return _drawlineToolAssembly;
            }
        }

        private static Type _drawlineControlType;
        private static Type DrawlineControlType
        {
            get
            {
                if(_drawlineControlType == null)
                {
                    // GetType returns null for an unknown name. Null is not cached, so the lookup
                    // repeats on every access, and the Create method then fails inside its try and
                    // returns null.
                    _drawlineControlType = DrawlineToolAssembly.GetType(DRAWLINECONTROL);
                }
                return _drawlineControlType;
            }
        }

        private static Type _drawlineChartFunctionType;
        private static Type DrawlineChartFunctionType
        {
            get
            {
                if(_drawlineChartFunctionType == null)
                {
                    _drawlineChartFunctionType = DrawlineToolAssembly.GetType(DRAWLINECHARTFUNCTION);
                }
                return _drawlineChartFunctionType;
            }
        }


        private static Type _measureToolChartFunctionType;
        private static Type MeasureToolChartFunctionType
        {
            get
            {
                if (_measureToolChartFunctionType == null)
                {
                    _measureToolChartFunctionType = DrawlineToolAssembly.GetType(MEASURETOOLCHARTFUNCTION);
                }
                return _measureToolChartFunctionType;
            }
        }

        private static Type _drawlineToolInitType;
        private static Type DrawlineToolInitType
        {
            get
            {
                if(_drawlineToolInitType == null)
                {
                    _drawlineToolInitType = DrawlineToolAssembly.GetType(DRAWLINETOOLINIT);
                }
                return _drawlineToolInitType;
            }
        }

        private static IDrawLineToolInit _drawlineToolInit;
        public static IDrawLineToolInit DrawlineToolInit
        {
            get
            {
                // As with the types, a null result is not cached, so a failed creation is
                // attempted again on the next read.
                if (_drawlineToolInit == null)
                {
                    _drawlineToolInit = CreateDrawlineToolInit();
                }
                return _drawlineToolInit;
            }
        }



        public static object CreateDrawlineControl(bool isHorizontalDisplay)
        {
            try
            {
                // Needs a public constructor on the control type taking one bool.
                return Activator.CreateInstance(DrawlineControlType, isHorizontalDisplay);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Create Drawline Control Error:" + e.ToString());
                return null;
            }
        }

        public static object CreateMeasureToolChartFunction(bool isDeputyChart)
        {
            try
            {
                return Activator.CreateInstance(MeasureToolChartFunctionType, isDeputyChart);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Create Measure Tool ChartFunction Error:" + e.ToString());
                return null;
            }
        }

        public static object CreateDrawlineChartFunction(bool onlyDisplay, bool isDeputyChart)
        {
            try
            {
                // Arguments are passed positionally, so the target constructor must take (bool,
                // bool) in this order.
                return Activator.CreateInstance(DrawlineChartFunctionType, onlyDisplay, isDeputyChart);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Create Drawline ChartFunction Error:" + e.ToString());
                return null;
            }
        }

        public static void RegisterKeyDownEvent(int hashCode, IDrawLineTool.PreviewKeyDown drawlineToolKeyDownHandler)
        {
            // The first registration while the registry is empty becomes the active one and its
            // handler is attached. Later ones are only stored and wait for the active one to be
            // removed.
            if(keyDownEventDic.Count == 0)
            {
                _registerHashCode = hashCode;
                DrawLineToolPreviewKeyDownEvent += drawlineToolKeyDownHandler;
            }
            if(!keyDownEventDic.ContainsKey(hashCode))
            {
                keyDownEventDic.Add(hashCode, drawlineToolKeyDownHandler);
            }
        }

        public static void UnregisterKeyDownEvent(int hashCode)
        {
            // Only the active registration's handler is attached, so only it has to be detached.
            if(hashCode == _registerHashCode && keyDownEventDic.ContainsKey(hashCode))
            {
                DrawLineToolPreviewKeyDownEvent -= keyDownEventDic[hashCode];
            }
            keyDownEventDic.Remove(hashCode);
            // When the active one leaves, the first remaining entry in dictionary enumeration
            // order takes over. Example: register A then B, and A is attached; unregister A, and A
            // is detached while B is attached. Removing a non-active code only drops it from the
            // registry. When none remain, _registerHashCode keeps the old code until the next
            // first registration overwrites it.
            if(hashCode == _registerHashCode)
            {
                foreach (var item in keyDownEventDic)
                {
                    DrawLineToolPreviewKeyDownEvent += item.Value;
                    _registerHashCode = item.Key;
                    break;
                }
            }
        }

        private static IDrawLineToolInit CreateDrawlineToolInit()
        {
            try
            {
                // Reads the static Instance property through its getter with a null target. A
                // missing property makes GetProperty return null and the call throw, which is
                // logged below. An object of another type becomes null through the as cast.
                var instance = DrawlineToolInitType.GetProperty(DRAWLINETOOLINITINSTANCE).GetMethod.Invoke(null, null);
                if (instance != null)
                {
                    return instance as IDrawLineToolInit;
                }
                return null;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Create Drawline Init Create Error:" + e.ToString());
                return null;
            }
        }
    }
}
