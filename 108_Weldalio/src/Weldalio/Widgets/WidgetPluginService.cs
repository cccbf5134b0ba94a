/*
 * Plugin entry point. Start stores the application context, registers every IModule type found in
 * this assembly with ModuleHost and configures mark handling. The static manager properties read
 * from the stored context, so they return null until Start has run.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using PrefabComponent.Business;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Diagnostics.CodeAnalysis;


namespace Weldalio.Widgets
{
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public static class WidgetPluginService
    {
        /// <summary>
        /// 加载指定程序集内继承自某类型的类型列表
        /// </summary>
        /// <typeparam name="InterfaceType">指定类型</typeparam>
        /// <returns>指定类型的子类型</returns>
        public static IEnumerable<Type> GetTypesByInterfaceFromAssebly<InterfaceType>()
        {
            // Scans only the assembly running this code.
            return ModuleHost.GetTypesByInterfaceFromFile<InterfaceType>(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Set only by Start. It stays null until the host calls Start.
        /// </summary>
        internal static IWeldalioContext WeldalioContext { get; private set; }

        internal static IMarkManager MarkManager
        {
            // Returns null before Start because of the null-conditional. After Start it assumes
            // UserBusiness is not null; the same holds for the next two managers.
            get => WeldalioContext?.UserBusiness.MarkManager;
        }

        internal static IStickyNoteManager StickyNoteManager
        {
            get => WeldalioContext?.UserBusiness.StickyNoteManager;

        }

        internal static IStrategyBlockManager StrategyBlockManager
        {
            get => WeldalioContext?.UserBusiness.StrategyBlockManager;
          
        }
        internal static IMiscHelper MiscHelper
        {
            get => WeldalioContext?.MiscHelper;
        }
        

        /// <summary>
        /// 插件入口，应用程序加载完毕后会自动调用Start返回
        /// </summary>
        /// <param name="weldalioContext">应用上下文，用于插件与底层业务进行交互</param>
        public static void Start(IWeldalioContext weldalioContext)
        {
            WeldalioContext = weldalioContext;
            //****批量添加控件到控件库，不要删除此行
            ModuleHost.InjectModules(GetTypesByInterfaceFromAssebly<IModule>());

            // Passes the resource provider, the management-window config, a window factory and the
            // action sender that mark features will use.
            MarkHelper.SetMarkConfig(new WeldalioMarkResourceProvider(), 
                Sdk.WeldalioMarkHelper.GetManagementWindowConfig(), 
                Sdk.WeldalioMarkHelper.GetManagementWindow,
                Sdk.WeldalioMarkHelper.SendMarkAction);
        }
    }

    
}
