/*
 * Copies column schemes and converts column descriptions between IDDtos, IWenCaiData and the field
 * types. SchemeDto.Copy builds a new scheme with a new list in which each IDDtos goes through
 * IDDtos.Copy, which in turn copies its IWenCaiData through IWenCaiData.Copy, while other data
 * members are assigned directly. ToIWenCaiData and ToIWenCaiField map between IwencaiField and
 * IWenCaiData in opposite directions under differing property names, and ToIWenCaiField may first
 * write a new id into its source. The field builders return null when given null.
 */
using System;
using Weldalio.Core;
using Weldalio.Sdk.Datas.Telsatix;
using System.Linq;
using Weldalio.UGC.Service;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// SchemeDto，指标dto相关的复制等功能
    /// </summary>
    public static class IDDtosExtensions
    {
        public static SchemeDto Copy(this SchemeDto schemeDto)
        {
            return new SchemeDto()
            {
                ID = schemeDto.ID,
                Name = schemeDto.Name,
                SourceId = schemeDto.SourceId,
                SourceType = schemeDto.SourceType,
                IDDtos = schemeDto.IDDtos.Select(it => it.Copy()).ToList(),
            };
        }

        public static IDDtos Copy(this IDDtos iDDtos)
        {
            // FieldName, ID, Color, Format and WeldalioWidth go through the constructor and the
            // rest through the initializer; only IWenCaiData is copied through its own Copy, with
            // null kept as null, while the other data members are assigned as they are.
            return new IDDtos(iDDtos.FieldName, iDDtos.ID, iDDtos.Color, iDDtos.Format, iDDtos.WeldalioWidth)
            {
                FontSize = iDDtos.FontSize,
                Width = iDDtos.Width,
                IWenCaiData = iDDtos.IWenCaiData?.Copy() ?? null,
                TelsaTixData = iDDtos.TelsaTixData,
                TelsaTixIndexData = iDDtos.TelsaTixIndexData,
                Alignment = iDDtos.Alignment,
                IntradeData = iDDtos.IntradeData,
                Type = iDDtos.Type,
                RelatedObj = iDDtos.RelatedObj
            };
        }

        public static IWenCaiData Copy(this IWenCaiData wenCaiData)
        {
            return new IWenCaiData()
            {
                Name = wenCaiData.Name,
                Chunk = wenCaiData.Chunk,
                ChunkIndex = wenCaiData.ChunkIndex,
                IndexShowName = wenCaiData.IndexShowName,
                Option = wenCaiData.Option,
                Scheme = wenCaiData.Scheme,
                ShowName = wenCaiData.ShowName,
                TimeStamp = wenCaiData.TimeStamp,
                WencaiType = wenCaiData.WencaiType,
                Unit = wenCaiData.Unit
            };
        }

        #region IWenCaiData

        /// <summary>
        /// 创建IWenCaiData
        /// </summary>
        public static IWenCaiData ToIWenCaiData(this IwencaiField field)
        {
            if (field != null)
            {
                // Names differ between the two types: index_name becomes Name, ui_text becomes
                // Chunk, index becomes ChunkIndex, show_name becomes IndexShowName and DisplayName
                // becomes ShowName; ToIWenCaiField maps them back.
                return new IWenCaiData()
                {
                    Name = field.index_name,
                    Scheme = field.Scheme,
                    Chunk = field.ui_text,
                    ChunkIndex = field.index,
                    IndexShowName = field.show_name,
                    Option = field.option,
                    ShowName = field.DisplayName,
                    TimeStamp = field.timestamp,
                    WencaiType = field.type,
                    Unit = field.unit
                };
            }

            return null;
        }

        /// <summary>The field a column shows (the header scheme's parse of its id, type and data).</summary>
        public static Field ParseField(this IDDtos iDDtos) => list_head_scheme_manager.ParseField(iDDtos);

        /// <summary>
        /// 创建WencaiField
        /// </summary>
        public static IwencaiField ToIWenCaiField(this IDDtos iDDtos)
        {
            // Both the IDDtos and its IWenCaiData must be present; otherwise no id is created and
            // null is returned.
            if (iDDtos != null && iDDtos.IWenCaiData != null)
            {
                // An ID of 0 counts as unassigned; the new id from IwencaiIdManager is stored on
                // the caller's IDDtos, so later calls on the same object reuse it instead of
                // creating another.
                if (iDDtos.ID == 0)
                {
                    iDDtos.ID = IwencaiIdManager.CreateId();
                }
               

                IwencaiField field = IwencaiField.FromTrunkInfo(iDDtos.IWenCaiData.ShowName, iDDtos.IWenCaiData.Chunk,
                    (uint)iDDtos.ID);
                field.Scheme = iDDtos.IWenCaiData.Scheme;
                field.DisplayName = iDDtos.IWenCaiData.ShowName;

                field.index = iDDtos.IWenCaiData.ChunkIndex;
                field.index_name = iDDtos.IWenCaiData.Name;
                field.option = iDDtos.IWenCaiData.Option;
                field.show_name = iDDtos.IWenCaiData.IndexShowName;
                field.timestamp = iDDtos.IWenCaiData.TimeStamp;
                field.type = iDDtos.IWenCaiData.WencaiType;
                // IwcId holds the same ID that was passed, cast to uint, to FromTrunkInfo.
                field.IwcId = iDDtos.ID;
                field.tracesource_flag = iDDtos.IWenCaiData.IsTracesourceFlag;
                field.unit = iDDtos.IWenCaiData.Unit;

                return field;
            }

            return null;
        }
        #endregion
        
        #region 扶摇

        /// <summary>
        /// 转换为指标
        /// </summary>
        public static TelsatixField ToTelsatixField(this TelsaTixData telsaTixData, uint id = 0)
        {
            if (telsaTixData != null)
            {
                // With the default id of 0 the field is built with id 0; DataId and DisplayName,
                // already passed to FromDataId, are set again on the result along with the
                // remaining properties.
                var fieldinfo = TelsatixField.FromDataId(telsaTixData.DisplayName,telsaTixData.DataId,id);
                fieldinfo.DataId = telsaTixData.DataId;
                fieldinfo.DisplayName = telsaTixData.DisplayName;
                fieldinfo.IndexName = telsaTixData.IndexName;
                fieldinfo.Option = telsaTixData.Option;
                fieldinfo.Scheme = telsaTixData.Scheme;
                fieldinfo.ShowName = telsaTixData.ShowName;
                fieldinfo.Timestamp = telsaTixData.TimeStamp;
                fieldinfo.type = telsaTixData.Type;
                fieldinfo.unit = telsaTixData.Unit;

                return fieldinfo;
            }

            return null;
        }

        #endregion
        
        #region 扶摇指标

        /// <summary>
        /// 转换为扶摇指标
        /// </summary>
        public static TelsatixIndexField ToTelsatixIndexField(this TelsatixIndexData telsatixData, uint id = 0)
        {
            // Only Name and TelsatixId are used; a null source gives null.
            if (telsatixData != null)
            {
                return TelsatixIndexField.FromDataId(telsatixData.Name, telsatixData.TelsatixId, id);
            }

            return null;
        }

        #endregion
    }
}
