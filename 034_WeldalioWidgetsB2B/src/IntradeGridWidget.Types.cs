/*
 * Keeps a DataTable's columns in step with an ordered field list, so column i holds cell data for
 * the i-th field. Replacing the list rebuilds all columns in order, adding appends one column, and
 * removing deletes the column at the field's list position before dropping the field. Two plain
 * classes pair securities with field lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.Sdk;


namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
        private delegate void SelectedHander();
    }

    public class security_table : DataTable, IFieldsSettable
    {
        public ICollection<Field> _fields = new List<Field>();

        public ICollection<Field> fields
        {
            get
            {
                return this._fields;
            }
            set
            {
                // Clearing first lets each added column land at the same index as its field in the
                // new list.
                this.Columns.Clear();
                this._fields = value;
                foreach (Field field in value)
                {
                    add_field_column(field);
                }
            }
        }

        public void add_field_column(Field field)
        {
            string col_display_name = field.DisplayName;
            // For this field type the column name is a fixed prefix plus the key with square
            // brackets, percent signs and slashes stripped, so a key "a[b]%/c" gives the prefix
            // followed by "abc".
            if (field is IwencaiField)
            {
                col_display_name = "问才" + (field as IwencaiField).key;
                col_display_name = col_display_name.Replace("[", "");
                col_display_name = col_display_name.Replace("]", "");
                col_display_name = col_display_name.Replace("%", "");
                col_display_name = col_display_name.Replace("/", "");
            }
            // Columns.Add throws on a duplicate name; the field then gets a column under a default
            // name, so column positions still follow the field list.
            try
            {
                DataColumn col = new DataColumn(col_display_name, typeof(Sdk.CellData));
                this.Columns.Add(col);
            }
            catch (Exception)
            {
                this.Columns.Add(new DataColumn(null, typeof(Sdk.CellData)));
            }
        }

        public void del_field_column(Field field)
        {
            // The column index comes from walking the field list, which relies on columns matching
            // field order. The first equal field wins, and a field not in the list removes no
            // column.
            int index = 0;
            foreach (Field item in _fields)
            {
                if (Equals(item, field))
                {
                    // A field positioned past the last column removes nothing from the table but
                    // is still dropped from the list below.
                    if (index < this.Columns.Count)
                    {
                        this.Columns.RemoveAt(index);
                    }
                    break;
                }
                index++;
            }
            _fields.Remove(field);
        }
    }


    public class CellChangeData
    {
        /// <summary>
        /// One security together with the fields whose cells changed for it.
        /// </summary>
        public Security security;
        public List<Field> fields = new List<Field>();
    }


    public class NotifyFieldsReplyArgs
    {
        public List<Security> codes = new List<Security>();

        public List<Field> fields = new List<Field>();
    }
}
