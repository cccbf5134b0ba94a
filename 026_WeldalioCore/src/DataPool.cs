/*
 * Keeps the latest quote values in memory as one DataTable per market, with one row per security
 * keyed by its code. MergeDataTable creates and fills tables and rows from a decoded field/value
 * map. GetFieldValues, GetFieldObjects and GetValue find a row by security code and read cells
 * from columns named "Field_" plus the field ID. A push (isPush true) only updates tables, rows
 * and columns that a non-push merge has already created. MarketChanged drops the tables of a main
 * market. The shared dictionary is read and changed under one lock.
 */
using Weldalio.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Weldalio.Core {
    /// <summary>
    /// DataPool to store realtime stock data
    /// </summary>
    public static class DataPool {
        /// <summary>
        /// Lock object for all pool access; RemoveExpiredMarketDataTable does not take it itself
        /// and relies on MarketChanged holding it.
        /// </summary>
        static object _aync = new object();
        /// <summary>
        /// Rows.Find below needs the table to have a primary key, which MergeDataTable sets on the
        /// column for field ID 5.
        /// </summary>
        public static Dictionary<Market, DataTable> _pool = new Dictionary<Market, DataTable>();
        /// <summary>
        /// Fills the caller's dictionary, or a new one, and returns it; entries for other fields
        /// are kept and same-field entries are overwritten. If there is no table or no row, it
        /// comes back unchanged.
        /// </summary>
        public static Dictionary<Field, FieldValue> GetFieldValues(Security security, List<QuoteField> fields, Dictionary<Field, FieldValue> dic = null) {
            lock(_aync) {
                if(dic == null) {
                    dic = new Dictionary<Field, FieldValue>();
                }
                if(_pool.TryGetValue(security.Market, out DataTable result)) {
                    DataRow row = result.Rows.Find(security.Code.ToString());
                    if(row == null) return dic;
                    foreach(QuoteField field in fields) {
                        string col = string.Format("Field_{0}", field.FieldID);
                        // Fields without a column are skipped rather than stored as null; e.g.
                        // requesting IDs 5 and 10 when only Field_5 exists adds just the first.
                        if(result.Columns.IndexOf(col) >= 0) dic[field] = new FieldValue(row[col]);
                    }
                    return dic;
                } else return dic;
            }
        }

        /// <summary>
        /// Same lookup as GetFieldValues but stores the raw cell, so an unset cell arrives as
        /// DBNull.Value.
        /// </summary>
        public static Dictionary<Field, object> GetFieldObjects(Security security, List<QuoteField> fields, Dictionary<Field, object> dic = null) {
            lock(_aync) {
                if(dic == null) {
                    dic = new Dictionary<Field, object>();
                }
                if(_pool.TryGetValue(security.Market, out DataTable result)) {
                    DataRow row = result.Rows.Find(security.Code.ToString());
                    if(row == null) return dic;
                    foreach(QuoteField field in fields) {
                        string col = string.Format("Field_{0}", field.FieldID);
                        if(result.Columns.IndexOf(col) >= 0) dic[field] = row[col];
                    }
                    return dic;
                } else return dic;
            }
        }

        /// <summary>
        /// Returns null when the market has no table, the column is missing or the code has no row;
        /// a present but unset cell gives DBNull.Value.
        /// </summary>
        public static object GetValue(Security security, QuoteField field) {
            lock(_aync) {
                if(_pool.TryGetValue(security.Market, out DataTable result)) {
                    string col = string.Format("Field_{0}", field.FieldID);
                    if(result.Columns.IndexOf(col) < 0) return null;
                    DataRow row = result.Rows.Find(security.Code.ToString());
                    if(row == null) return null;
                    return row[col];
                } else return null;
            }
        }

        /// <summary>
        /// Only a boxed double passes; null, DBNull or a value of any other type, such as an int,
        /// yields NaN rather than a conversion.
        /// </summary>
        public static double GetDoubleValue(Security security, QuoteField field) {
            var v = GetValue(security, field);
            if(v != null && v is double)
                return (double)v;
            else
                return double.NaN;
        }

        /// <summary>
        /// Builds a Security from the string in column Field_5 of the first row, falling back to
        /// BadSecurity if the column is missing or construction throws. The table must have a row,
        /// since Rows[0] is read outside the try.
        /// </summary>
        static Security GetTableSecurity(DataTable data_table) {
            int marketIndex = data_table.Columns.IndexOf("Field_5");
            DataRow firstRow = data_table.Rows[0];
            Security returnSecurity = Security.BadSecurity;
            try {
                if(marketIndex >= 0)
                    returnSecurity = new Security(firstRow[marketIndex] as string);
            } catch(Exception) {
            }
            return returnSecurity;
        }

        /// <summary>
        /// Only a name of exactly two characters removes anything; each matching table is disposed
        /// before its key is removed.
        /// </summary>
        static void RemoveExpiredMarketDataTable(string mainMarketName) {
            if(mainMarketName.Length == 2) {
                // ToArray copies the keys first, so removing entries in the loop does not change
                // the dictionary while it is being enumerated.
                Market[] keys = _pool.Keys.Where(m => m.IsMatchMainMarketName(mainMarketName)).ToArray();
                foreach(Market key in keys) {
                    _pool[key].Dispose();
                    _pool.Remove(key);
                }
            }

        }

        /// <summary>
        /// After this, pushes for the removed markets return early until a non-push merge rebuilds
        /// their tables.
        /// </summary>
        public static void MarketChanged(string mainMarketName) {
            lock(_aync) {
                RemoveExpiredMarketDataTable(mainMarketName);
            }
        }

        /// <summary>
        /// On Data Push ,this method to update a DataRowCollection in market Datatable, or insert a new DataRowCollection.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="FieldInfos"></param>
        /// <returns></returns>
        internal static Security MergeDataTable(Dictionary<QuoteField, object> data, List<HxFieldInfo> FieldInfos, bool isPush) {

            // A map without full_code, or with one that parses to a bad security, returns
            // BadSecurity before the lock and leaves the pool untouched.
            if(!data.ContainsKey(QuoteFields.full_code))// if the pack not containe security 
                return Security.BadSecurity;
            Security security = Security.FromString(data[QuoteFields.full_code].ToString());
            if(security.IsBad)
                return Security.BadSecurity;

            lock(_aync) {
                // With no table for the market, a push stores nothing. A non-push merge builds the
                // table with one column per FieldInfos entry.
                if(!_pool.TryGetValue(security.Market, out DataTable subPool)) {
                    if(isPush)
                        return security;
                    subPool = DataSessionV2DataTable.GetTable();
                    subPool.TableName = "DataRow";
                    // Counts renames across the whole table build: if two entries give name N, the
                    // second becomes N_copy_1, and a later duplicate of a different name gets
                    // _copy_2.
                    int copyNum = 0;
                    foreach(HxFieldInfo fieldInfo in FieldInfos) {
                        string fieldName = Constants.GetQuoteField(fieldInfo.FieldID).ToString();
                        if(subPool.Columns.Contains(fieldName)){
                            fieldName = fieldName + string.Format("_copy_{0}", ++copyNum);
                        }
                        DataColumn col = new DataColumn(fieldName, fieldInfo.DataType.GetActualColumnType()) {
                            //we use attribute to explain the fieldname,thus the field name become to generic,otherwise it will be random base on scheme
                            ColumnMapping = System.Data.MappingType.Attribute
                        };
                        subPool.Columns.Add(col);
                        // Without an ID 5 entry the table gets no primary key, and the Rows.Find
                        // calls fail.
                        if(fieldInfo.FieldID == 5) {
                            subPool.PrimaryKey = new DataColumn[] { col };
                        }
                    }
                    _pool[security.Market] = subPool;
                }

                bool newRow = false;
                // For a push, a missing row ends the merge, so pushes only update securities that
                // a snapshot has already loaded.
                DataRow existRow = subPool.Rows.Find(security.Code.ToString());

                if(existRow == null) {
                    if(isPush)
                        return security;
                    // The new row stays detached until all values, including the primary key cell,
                    // are set; adding it with an empty key would break the key constraint.
                    existRow = subPool.NewRow();
                    newRow = true;
                }

                foreach(KeyValuePair<QuoteField, object> data_pair in data) {

                    string existColName = string.Format("Field_{0}", data_pair.Key.FieldID);

                    // A push skips fields that have no column. A non-push merge adds the column
                    // from the FieldInfos entry with the same ID, which must exist or
                    // FirstOrDefault returns null.
                    if(subPool.Columns.IndexOf(existColName) < 0) {
                        if(isPush)
                            continue;
                        HxFieldInfo fieldInfo = FieldInfos.FirstOrDefault(item => item.Field.FieldID == data_pair.Key.FieldID);

                        DataColumn col = new DataColumn(Constants.GetQuoteField(fieldInfo.FieldID).ToString(), fieldInfo.DataType.GetActualColumnType()) {
                            //we use attribute to explain the fieldname,thus the field name become to generic,otherwise it will be random base on scheme
                            ColumnMapping = System.Data.MappingType.Attribute
                        };
                        subPool.Columns.Add(col);
                        if(fieldInfo.FieldID == 5) {
                            subPool.PrimaryKey = new DataColumn[] { col };
                        }
                    }

                    // Values that the extension helpers judge as "no update" are skipped, so the
                    // cell keeps its earlier value.
                    if(isPush) {
                        if(data_pair.Value is double && DoubleExtension.IsPushNoUpdate((double)data_pair.Value, existColName))
                            continue;
                        if(data_pair.Value is String && StringExtension.IsPushNoUpdate((string)data_pair.Value))
                            continue;
                    }

                    // The key column gets security.Code rather than the raw full code, so it
                    // matches the string that Rows.Find searches with.
                    if(data_pair.Key.FieldID == QuoteFields.full_code.FieldID) {
                        existRow[existColName] = security.Code.ToString();
                    } else {
                        existRow[existColName] = data_pair.Value;
                    }
                }

                // The row is added only once every cell is filled; an existing row was edited in
                // place.
                if(newRow) {
                    subPool.Rows.Add(existRow);
                }
                return security;
            }
        }
    }
}
