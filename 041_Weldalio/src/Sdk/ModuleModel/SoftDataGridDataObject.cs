/*
 * Pairs one raw value with the format and colour choices for showing it; the constructor sets all
 * three, and the private setters keep them fixed from outside afterwards.
 */
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 逻辑数据转换类--原数据加样式
    /// </summary>
    public class SoftDataGridDataObject
    {
        public object DataObj { get; private set; }

        public FieldValueFormat fieldValueFormat { get; private set; }

        public FieldValueColor fieldValueColor { get; private set; }

        public SoftDataGridDataObject(object obj,
            FieldValueFormat fieldValueFormat,
            FieldValueColor fieldValueColor)
        {
            this.DataObj = obj;
            this.fieldValueFormat = fieldValueFormat;
            this.fieldValueColor = fieldValueColor;
        }
    }
}
