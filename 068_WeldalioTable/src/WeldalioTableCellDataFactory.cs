/*
 * Creates the cell object for one field of one security. A fixed table of creators keyed by field
 * is consulted first. If that does not match, question and Telsatix fields become WencaiCellData.
 * Next, the request interface decides by field ID whether the field is a double-field cell.
 * Otherwise a plain CellDataBase is filled from the shared text and color converters. Because of
 * this order, a field in the table is never treated as a double-field cell.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Table.BaseModel;

namespace Weldalio.Table
{
    /// <summary>
    /// Picks the cell class for a field: fixed creators first, then question and Telsatix fields, then
    /// double-field cells, then the default.
    /// </summary>
    public static class WeldalioTableCellDataFactory
    {


        public static CellDataBase CreateSingleCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, IRequestInterface requestInterface, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            Func<Security, Field, IDictionary<Field, object>, IDDtos, CellDataStyle, ICellDataHandler, CellDataBase> onCreate;

            // The lookup uses the dictionary's key equality on Field; a match calls the stored
            // lambda with the same arguments this method received.
            if (_cellDataCreators.TryGetValue(field, out onCreate))
            {
                return onCreate(security, field, fieldsData, def, cellDataStyle, cellDataHandler);
            }

            // TelsatixField cells are built here as WencaiCellData, so TelsaTixCellData is not created
            // by this factory.
            if (field is IwencaiField || field is Weldalio.Sdk.Datas.Telsatix.TelsatixField)
            {
                return new WencaiCellData(security, field, fieldsData, def, cellDataStyle, cellDataHandler);
            }
            // requestInterface is first used here, so fields matched above never touch it.
            if (requestInterface.IsDoubleFieldCellData((int)field.FieldID))
            {
                return new DoubleFieldCellData(security, field, fieldsData, def, requestInterface, cellDataStyle, cellDataHandler);
            }

            return CreateDefaultCellData(security, field, fieldsData, def, cellDataStyle, cellDataHandler);
        }



        #region Private methods

        /// <summary>
        /// Each entry maps one field to a lambda that constructs its cell. FullCodeCellData takes
        /// only the security, style and handler. High, low and open all share HighLowCellData. The
        /// last key is a QuoteField built in place with ID 900232 and maps to ArrowCellData.
        /// </summary>
        private static Dictionary<Field, Func<Security, Field, IDictionary<Field, object>, IDDtos, CellDataStyle, ICellDataHandler, CellDataBase>> _cellDataCreators
            = new Dictionary<Field, Func<Security, Field, IDictionary<Field, object>, IDDtos, CellDataStyle, ICellDataHandler, CellDataBase>>
            {
                { QuoteFields.full_code, (sec, f, fd, def, cellDataStyle,cellDataHandler) => new FullCodeCellData(sec, cellDataStyle, cellDataHandler) },
                { QuoteFields.zero,      (sec,f,fd,def, cellDataStyle,cellDataHandler) => new SerialNumberCellData(sec,f,fd,def, cellDataStyle,cellDataHandler ) },
                { QuoteFields.security_name,   (sec,f,fd,def, cellDataStyle,cellDataHandler) =>  new SecurityNameCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
                { QuoteFields.JLR_NEW, (sec, f, fd, def, cellDataStyle,cellDataHandler) => new JLRCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
                { QuoteFields.latest,       (sec, f, fd, def, cellDataStyle,cellDataHandler) => new LatestCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
                { QuoteFields.high,       (sec, f, fd, def, cellDataStyle,cellDataHandler) => new HighLowCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
                { QuoteFields.low,       (sec, f, fd, def, cellDataStyle,cellDataHandler) => new HighLowCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
                { QuoteFields.open,       (sec, f, fd, def, cellDataStyle,cellDataHandler) => new HighLowCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
                { new QuoteField(900232, "较昨日", FieldDataType.Decimal32Bits, TradeClass.RealTime), (sec, f, fd, def, cellDataStyle,cellDataHandler) => new ArrowCellData(sec, f, fd, def, cellDataStyle,cellDataHandler) },
            };

        /// <summary>
        /// 默认的CellData实现
        /// </summary>
        static CellDataBase CreateDefaultCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler CellDataHandler)
        {
            // The default cell is filled through property setters rather than a constructor,
            // taking text, foreground key and background key from the converters.
            var cell = new CellDataBase { CellDataHandler = CellDataHandler };
            cell.ShowText = TableServiceProvider.Instance.TextConvert.Convert(security, field, fieldsData, def);
            cell.ForegroundKey = TableServiceProvider.Instance.ColorKeyConvert.GetBrushKey(security, field, fieldsData, def);
            // The background key comes from IsChangeBackGroud on the text converter, which is
            // given the security, field and data but not def.
            cell.BackgroundKey = TableServiceProvider.Instance.TextConvert.IsChangeBackGroud(security, field, fieldsData);
            cell.Security = security;
            cell.FontSize = cellDataStyle.FontSize;
            if (field is IwencaiField)
            {
                cell.ForegroundKey = BrushKeys.DataFieldValue;
            }
            return cell;
        }
        #endregion
    }
}
