/*
 * A Chart that adds a period, a main security and a list of extra securities, and begins with one
 * empty series in its collection. The period and the main security start as the placeholders
 * _bad_value and BadSecurity until they are assigned. Saving writes a QuoteChart element with the
 * TitleName attribute only.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Weldalio.Core;

namespace Battlefield.Standard.Widgets
{
    public class QuoteChart : Chart
    {
        public Period Period
        {
            get;
            set;
        } = Period._bad_value;

        public Security MainSecurity
        {
            get;
            set;
        } = Security.BadSecurity;

        public List<Security> SubSecurities
        {
            get;
            set;
        } = new List<Security>();

        public QuoteChart()
        {
            var main_series = new Series
            {
            };

            Serieses.Add(main_series);
        }

        public override XElement ExportConfig()
        {
            return new XElement("QuoteChart",
                new XAttribute("TitleName", TagName));
        }

        public override XElement ExportDefaultConfig()
        {
            return ExportConfig();
        }

        public override void ImportConfig(XElement element)
        {
            base.ImportConfig(element);
        }
    }
}
