using Weldalio.Core.DataModel;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.CompositeControl;
using System.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 单元格数据
    /// </summary>
    public class CellData
    {
        /// <summary>
        /// Starts as Security.BadSecurity rather than null, so a cell built without a security
        /// still has a non-null value.
        /// </summary>
        private Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;
        /// <summary>
        /// 标的
        /// </summary>
        public Weldalio.Core.Security security { get { return _security; } set { _security = value; } }
        /// <summary>
        /// 字段
        /// </summary>
        public Field field { get; set; }
        /// <summary>
        /// 文本
        /// </summary>
        public string value;
        /// <summary>
        /// 前景色
        /// </summary>
        public string foreground_key;
        /// <summary>
        /// 背景色
        /// </summary>
        public Brush background;
        /// <summary>
        /// 扩展信息,主要用于金融曲线单元格绘制线条颜色
        /// </summary>
        public CellData extra { get; set; }

        /// <summary>The security's notes (the sticky-note service's, which the grids set); the newest is shown.</summary>
        public Weldalio.Context.SecurityStickyNote Lbl_StickyNote = null;

        /// <summary>The column's visual (histogram, heat map) that the code cell draws beside the text.</summary>
        public Weldalio.Sdk.LineUp.IVisualData VisualData { get; set; }

        /// <summary>The cell's background brush keys (the converter's IsChangeBackGroud: a limit-up fill), drawn in order.</summary>
        public System.Collections.Generic.List<string> background_key;

        /// <summary>Whether the text is drawn underlined (the security grid's limit-up and limit-down prices).</summary>
        public bool isUnderline;

        /// <summary>The text's side in the cell (the security grid's iwencai cells: text left, numbers right).</summary>
        public Weldalio.Table.BaseModel.ColumnAlignment Alignment;

        /// <summary>
        /// Only text and colour key are set; field, background, extra and the sticky note stay
        /// unset until assigned.
        /// </summary>
        public CellData(string value, string foreground)
        {
            this.value = value;
            this.foreground_key = foreground;
        }

        /// <summary>
        /// 验证单元格数据是否发生改变
        /// </summary>
        /// <param name="newValue">新文本</param>
        /// <param name="newForegroundKey">新前景色键</param>
        /// <returns>没有发生改变,true</returns>
        public bool IsValueNoChanged(string newValue, string newForegroundKey)
        {
            // Compares only text and foreground key; note, extra and background are ignored here,
            // unlike isValueNoChanged(CellData).
            if (this.value == newValue && this.foreground_key == newForegroundKey)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 验证单元格数据是否发生改变
        /// </summary>
        /// <param name="data">单元格数据</param>
        /// <returns>没有发生改变,true</returns>
        public bool isValueNoChanged(CellData data)
        {
            // A note being added or removed counts as a change even when text and colour are
            // equal.
            if (this.Lbl_StickyNote!=null&&data.Lbl_StickyNote==null)
            {
                return false;
            }
            if (this.Lbl_StickyNote ==null && data.Lbl_StickyNote != null)
            {
                return false;
            }
            if (this.Lbl_StickyNote != null && data.Lbl_StickyNote != null) {
                // Both cells have notes: any differing displayed note field counts as a change, so
                // the popup is redrawn.
                var note = this.Lbl_StickyNote.StickyNotes?.LastOrDefault();
                var otherNote = data.Lbl_StickyNote.StickyNotes?.LastOrDefault();
                if (!Equals(this.Lbl_StickyNote.Security, data.Lbl_StickyNote.Security)
                    || this.Lbl_StickyNote.TitleVisible != data.Lbl_StickyNote.TitleVisible
                    || this.Lbl_StickyNote.Title!= data.Lbl_StickyNote.Title
                    || note?.TimeStamp != otherNote?.TimeStamp
                    || note?.Content!= otherNote?.Content) {
                    return false;
                } 
            }

            // Background and field are not compared, so a change to either alone reports no
            // change.
            if (this.value == data.value && this.foreground_key == data.foreground_key)
            {
                // The extra key is compared only when both cells have an extra; an extra appearing
                // or disappearing alone reports no change.
                if (this.extra != null && data.extra != null)
                {
                    if (this.extra.foreground_key != data.extra.foreground_key)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 返回单元格文本
        /// </summary>
        /// <returns>单元格文本</returns>
        public override string ToString()
        {
            return this.value;
        }
    }
}
