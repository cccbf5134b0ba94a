/*
 * Holds a column count and a row count, both zero until set, and a list of label configurations
 * that starts empty.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    public class FieldsLabelLayout
    {
        public uint column_count;
        public uint row_count;
        public List<LabelConfig> label_configs = new List<LabelConfig>();
    }
}
