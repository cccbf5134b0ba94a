/*
 * Reads an XML page configuration embedded in the assembly once, through a lazily created shared
 * instance, and answers lookups from trend or candle categories to lists of enum values. The
 * constructor deserializes the whole resource into a QuotePageConfig. Each getter then finds the
 * entry whose TargetType equals the requested enum's name and parses its string Values into enum
 * members, keeping their configured order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.NanoApps.LegacyPages
{
    public class PageConfigInstance
    {
        static PageConfigInstance _Instance;

        public static PageConfigInstance Instance 
        { get
            {
                // The first access builds the instance, which parses the resource; later calls
                // reuse it.
                if (_Instance == null)
                {
                    _Instance = new PageConfigInstance();
                }
                return _Instance;
            }
       
        }
        /// <summary>
        /// The manifest resource name must match exactly, including the namespace and folder
        /// prefix.
        /// </summary>
        string FilePath = "Weldalio.NanoApps.LegacyPages.QuotationPage.SubPage.PageConfig.xml";

        QuotePageConfig quotePages;

        public PageConfigInstance()
        {
            quotePages = Desrialize<QuotePageConfig>();
        }

        public List<ComponentType> GetTrendComponent(TrendComponentTypes comType) 
        {
            // A requested name must have a matching entry, and every value must be a ComponentType
            // member name, since Enum.Parse is case-sensitive here.
            return quotePages.TrendComponnetTypes.FirstOrDefault(it=>it.TargetType== comType.ToString()).Values.Select(it => (ComponentType)Enum.Parse(typeof(ComponentType), it)).ToList();
        }
        public List<ComponentType> GetCandleComponent(CandleComponentTypes comType)
        {
            return quotePages.CandleComponnetTypes.FirstOrDefault(it => it.TargetType == comType.ToString()).Values.Select(it => (ComponentType)Enum.Parse(typeof(ComponentType), it)).ToList();
        }

        /// <summary>
        /// The menu getters follow the same pattern but parse into IMenuItemsTypecs.
        /// </summary>
        public List<IMenuItemsTypecs> GetTrendMenuItems(TrendMenuItemsTypes itemsType) 
        {
            return quotePages.TrendMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString()).Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }
        public List<IMenuItemsTypecs> GetCandleMenuItems(CandleMenuItemsTypes itemsType) 
        {
            return quotePages.CandleMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString()).Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }

        public List<IMenuItemsTypecs> GetTrendToolMenuItems(TrendMenuToolTypes itemsType)
        {
            return quotePages.TrendToolMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString()).Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }
        public List<IMenuItemsTypecs> GetCandleToolMenuItems(CandleMenuToolTypes itemsType)
        {
            return quotePages.CandleToolMenuItemList.FirstOrDefault(it => it.TargetType == itemsType.ToString()).Values.Select(it => (IMenuItemsTypecs)Enum.Parse(typeof(IMenuItemsTypecs), it)).ToList();
        }

        T Desrialize<T>() where T : class
        {
            // With CloseInput set, disposing the reader also closes the resource stream.
            XmlReader xmlReader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(FilePath), new XmlReaderSettings { CloseInput = true });
            XmlSerializer xml = new XmlSerializer(typeof(T));
            // Any deserialization exception is swallowed and default(T), null for a class, is
            // returned instead.
            try { return xml.Deserialize(xmlReader) as T; }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                xmlReader.Dispose();
            }
        }
    }
}
