/*
 * Loads the page configuration once from an XML resource embedded in the executing assembly and
 * answers lookups against it. Each getter takes the first entry in its section whose TargetType
 * equals the name of the requested enum value, then parses that entry's Values into ComponentType
 * or IMenuItemsTypecs members. Every call builds a new list, so callers may change the result
 * freely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Util;

namespace Weldalio.Common
{
    /// <summary>
    /// 注: 需要关注 xml 配置和enum名称
    /// </summary>
    public class SubPageChartGroupConfig
    {
        /// <summary>
        /// A manifest resource name, not a disk path; it has to match the resource's
        /// namespace-qualified name inside the assembly.
        /// </summary>
        private readonly string FilePath = "Weldalio.Common.Managers.FunctionComponentManager.PageConfig.xml";

        private QuotePageConfig quotePages;

        public SubPageChartGroupConfig()
        {
            // Deserialized once here; every getter reads from this object afterward.
            this.quotePages = XmlSerializeMethods.EmbressedDesrialize<QuotePageConfig>(Assembly.GetExecutingAssembly(), FilePath);
        }

        /// <summary>
        /// If no entry matches, FirstOrDefault yields null and reading page.Values throws. A value
        /// string that names no ComponentType member makes Enum.Parse throw ArgumentException. If
        /// two entries share a TargetType, only the first is used.
        /// </summary>
        public List<ComponentType> GetTrendComponent(TrendComponentTypes comType)
        {
            var page = this.quotePages.TrendComponnetTypes.FirstOrDefault(it => it.TargetType == comType.ToString());

            return page.Values.Select(it => (ComponentType)Enum.Parse(typeof(ComponentType), it)).ToList();
        }

        public List<ComponentType> GetCandleComponent(CandleComponentTypes comType)
        {
            var page = this.quotePages.CandleComponnetTypes.FirstOrDefault(it => it.TargetType == comType.ToString());

            return page.Values.Select(it => (ComponentType)Enum.Parse(typeof(ComponentType), it)).ToList();
        }

        /// <summary>
        /// Same lookup as GetTrendComponent, but it reads the TrendMenuItems array and parses into
        /// IMenuItemsTypecs.
        /// </summary>
        public List<IMenuItemsTypecs> GetTrendMenuItems(TrendMenuItemsTypes itemsType)
        {
            var page = this.quotePages.TrendMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString());

            return page.Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }

        public List<IMenuItemsTypecs> GetCandleMenuItems(CandleMenuItemsTypes itemsType)
        {
            var page = this.quotePages.CandleMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString());

            return page.Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }

        public List<IMenuItemsTypecs> GetTrendToolMenuItems(TrendMenuToolTypes itemsType)
        {
            var page = this.quotePages.TrendToolMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString());

            return page.Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }


        /// <summary>
        /// Reads the CandleToolItems array with the same first-match and parse steps, and fails in
        /// the same ways on a missing entry or an unknown name.
        /// </summary>
        public List<IMenuItemsTypecs> GetCandleToolMenuItems(CandleMenuToolTypes itemsType)
        {
            var page = this.quotePages.CandleToolMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString());

            return page.Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }

    }
}
