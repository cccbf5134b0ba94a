/*
 * Plain data holder: string-keyed dictionaries of current and addable quotation definitions, plus
 * a UserStatus for each key.
 */
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;

namespace Weldalio.Widgets.NewFieldGrid {
    public class LocalConfigDataModel {
        public Dictionary<string, ICollection<RelatedQuotationDefinition>> CurrentQuotationDefinitions { get; set; }
        public Dictionary<string, ICollection<RelatedQuotationDefinition>> CanAddQuotationDefinitions { get; set; }

        public Dictionary<string, UserStatus> Status { get; set; }
    }
}
