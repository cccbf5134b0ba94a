/*
 * Keeps a DataTable's columns in step with a collection of Field objects, one CellData column per
 * binding key. Assigning Fields rebuilds every column, while add_field_column and del_field_column
 * adjust single columns. The other two classes are plain holders pairing securities with field
 * lists.
 */
using static Weldalio.Sdk.Datas.Telsatix.TelsatixExtention;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.Diagnostics;

using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk;
using Weldalio.Context;
using Weldalio.Context.Interface;

using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;

using Weldalio.Sdk.Apm;
using System.Windows;
using Weldalio.Core.DataModel;

namespace Weldalio.Widgets
{
    public class security_table : DataTable, IFieldsSettable
    {
        public void add_field_column(Field field)
        {
            try
            {
                var cl = new DataColumn(field.GetBindingKey(), typeof(CellData));
                // Fields may share a binding key; only the first creates the column, so two fields
                // keyed "A" yield one column.
                if (!Columns.Contains(cl.ColumnName))
                {
                    Columns.Add(cl);
                }
            }
            catch (Exception ee)
            {
                // Errors are logged and reported to APM rather than thrown, so the Fields setter
                // continues with the remaining fields.
                Logger.Error("add the field column error:" + field.GetBindingKey() + " " + ee.StackTrace, true);
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo() { WidgetName = "security_table", Business = "add_field_column" }, ee);
            }
        }

        public void del_field_column(Field field)
        {
            _fields.Remove(field);
            var key = field.GetBindingKey();
            // The column is kept while any other remaining field still binds to the same key.
            if (Columns.Contains(key) && !_fields.Any(f => f.GetBindingKey() == key))
            {
                Columns.Remove(key);
            }
        }

        public ICollection<Field> Fields
        {
            get { return _fields; }
            set
            {
                // Clearing first drops columns of the previous collection; the new collection is
                // stored by reference.
                Columns.Clear();
                _fields = value;
                foreach (var @field in value)
                {

                    add_field_column(@field);
                }
            }
        }
        public ICollection<Field> _fields = new List<Field>();
    }

    public class CellChangeData
    {
        public Security security;
        public List<Field> fields = new List<Field>();
    }

    public class NotifyFieldsReplyArgs
    {
        public List<Security> codes = new List<Security>();
        public List<Field> fields = new List<Field>();
    }
}
