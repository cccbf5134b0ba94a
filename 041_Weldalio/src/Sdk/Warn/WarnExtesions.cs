/*
 * Extension methods convert between warning-related models and their DTOs in both directions. They
 * cover warn data, securities, result data, cloud trigger arguments and alert event arguments,
 * plus list versions for warn data, securities and result data. Fields are copied one to one;
 * nested securities and warn data go through the matching ToDto or ToModel. The WarnModedic
 * dictionary is copied into a new dictionary in both directions. Null handling varies: list
 * converters return null for a null list, WarnDataModel.ToDto returns null for null, and the
 * result-list ToModelList skips entries without warn data.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using System.Collections.Generic;

namespace Weldalio.Sdk.Warn;


public static class WarnExtesions
{        
    /// <summary>
    /// A missing Security becomes Security.BadSecurity, so the model never gets a null security
    /// from this conversion.
    /// </summary>
    public static WarnDataModel ToModel(this WarnDataDto warnDataDto)
    {
        var data = new WarnDataModel
        {
            warn_type = warnDataDto.warn_type,
            value = warnDataDto.value,
            security = warnDataDto.Security?.ToModel() ?? Security.BadSecurity,
            WarnStatus = warnDataDto.WarnStatus,
            AppName = warnDataDto.AppName,
            BuildTime = warnDataDto.BuildTime,
            comment = warnDataDto.comment,
            mode = warnDataDto.mode,
            CodeName = warnDataDto.CodeName,
            templates = warnDataDto.templates,
            UserId = warnDataDto.UserId,
            Time = warnDataDto.Time,
            type = warnDataDto.type,
            AlertVoice = warnDataDto.AlertVoice,
            LastPrice = warnDataDto.LastPrice,
            WarnId = warnDataDto.WarnId,
            Frequency = warnDataDto.Frequency
        };
        // When the DTO has no mode dictionary, the model keeps whatever WarnModedic its
        // constructor sets.
        if (warnDataDto.WarnModedic != null)
        {
            // The dictionary is copied, so later edits to the model's modes do not reach the DTO.
            data.WarnModedic = new Dictionary<WarnMode, bool>(warnDataDto.WarnModedic);
        }
        return data;
    }


    /// <summary>
    /// A null model gives null. model.security is converted without a null check.
    /// </summary>
    public static WarnDataDto ToDto(this WarnDataModel model)
    {
        if (model == null) return null;

        return new WarnDataDto
        {
            warn_type = model.warn_type,
            value = model.value,
            Security = model.security.ToDto(),
            WarnModedic = model.WarnModedic != null ? new Dictionary<WarnMode, bool>(model.WarnModedic) : null,
            WarnStatus = model.WarnStatus,
            AppName = model.AppName,
            BuildTime = model.BuildTime,
            comment = model.comment,
            mode = model.mode,
            CodeName = model.CodeName,
            templates = model.templates,
            UserId = model.UserId,
            Time = model.Time,
            type = model.type,
            AlertVoice = model.AlertVoice,
            LastPrice = model.LastPrice,
            WarnId = model.WarnId,
            Frequency = model.Frequency
        };
    }

    /// <summary>
    /// Each item goes through ToDto, so a null item becomes a null entry rather than being skipped.
    /// </summary>
    public static List<WarnDataDto> ToDtoList(this List<WarnDataModel> models)
    {
        if (models == null) return null;

        var dtos = new List<WarnDataDto>();
        foreach (var model in models)
        {
            dtos.Add(model.ToDto());
        }
        return dtos;
    }
    /// <summary>
    /// A null element makes ToModel throw, because ToModel reads its fields without a null check.
    /// </summary>
    public static List<WarnDataModel> ToModelList(this List<WarnDataDto> dtos)
    {
        if (dtos == null) return null;

        var models = new List<WarnDataModel>();
        foreach (var dto in dtos)
        {
            models.Add(dto.ToModel());
        }
        return models;
    }

    public static List<SecurityDto> ToDtoList(this List<Security> securities)
    {
        if (securities == null) return null;

        var dtos = new List<SecurityDto>();
        foreach (var sec in securities)
        {
            dtos.Add(sec.ToDto());
        }
        return dtos;
    }

    public static List<Security> ToModelList(this List<SecurityDto> dtos)
    {
        if (dtos == null) return null;

        var models = new List<Security>();
        foreach (var dto in dtos)
        {
            models.Add(dto.ToModel());
        }
        return models;
    }
    /// <summary>
    /// The nested warn data goes through WarnDataModel.ToDto, so null warn data becomes null in the
    /// DTO.
    /// </summary>
    public static ResultDataDto ToDto(this ResultData data)
    {
        return new ResultDataDto
        {
            warndata = data.warndata.ToDto(), // 这里需要转换，因为WarnData可能是复杂类型
            UnReaded = data.UnReaded,
            BellType = data.BellType,
            ReusltName = data.ReusltName,
            comment = data.comment,
            ResultValue = data.ResultValue,
            ResultType = data.ResultType,
            Time = data.Time,
            StrTime = data.StrTime,
            StockName = data.StockName,
            Stockmarket = data.Stockmarket,
            StockCode = data.StockCode,
            Id = data.Id
        };
    }
    /// <summary>
    /// Warn data and ResultValue go to the constructor; ResultValue is then assigned again in the
    /// initializer. A null warndata is passed as null.
    /// </summary>
    public static ResultData ToModel(this ResultDataDto dto)
    {
        var result = new ResultData(dto.warndata?.ToModel(), dto.ResultValue)
        {
            UnReaded = dto.UnReaded,
            BellType = dto.BellType,
            ReusltName = dto.ReusltName,
            comment = dto.comment,
            ResultValue = dto.ResultValue,
            ResultType = dto.ResultType,
            Time = dto.Time,
            StrTime = dto.StrTime,
            StockName = dto.StockName,
            Stockmarket = dto.Stockmarket,
            StockCode = dto.StockCode,
            Id = dto.Id
        };

        return result;
    }
    public static List<ResultDataDto> ToDtoList(this List<ResultData> datas)
    {
        if (datas == null) return null;

        var dtos = new List<ResultDataDto>();
        foreach (var data in datas)
        {
            dtos.Add(data.ToDto());
        }
        return dtos;
    }
    /// <summary>
    /// Entries without warn data are dropped, so the result can be shorter than the input list.
    /// </summary>
    public static List<ResultData> ToModelList(this List<ResultDataDto> dtos)
    {
        if (dtos == null) return null;

        var models = new List<ResultData>();
        foreach (var dto in dtos)
        {
            if (dto.warndata != null)
            {
                models.Add(dto.ToModel());
            }
        }
        return models;
    }
    /// <summary>
    /// Plain field-by-field copy in both directions; neither method checks its argument for null.
    /// </summary>
    public static CloudTriggerArgDto ToDto(this CloudTriggerArg arg)
    {
        return new CloudTriggerArgDto
        {
            Title = arg.Title,
            Message = arg.Message,
            MarketId = arg.MarketId,
            Code = arg.Code,
            WarnId = arg.WarnId,
            TriggerTime = arg.TriggerTime,
            Status = arg.Status,
            TriggerType = arg.TriggerType
        };
    }
    public static CloudTriggerArg ToModel(this CloudTriggerArgDto dto)
    {
        return new CloudTriggerArg
        {
            Title = dto.Title,
            Message = dto.Message,
            MarketId = dto.MarketId,
            Code = dto.Code,
            WarnId = dto.WarnId,
            TriggerTime = dto.TriggerTime,
            Status = dto.Status,
            TriggerType = dto.TriggerType
        };
    }
    /// <summary>
    /// Only the security is converted; the type value is copied as is.
    /// </summary>
    public static AlertEventArgsDto ToDto(this AlertEventArgs arg)
    {
        return new AlertEventArgsDto
        {
            security = arg.security.ToDto(),
            type = arg.type
        };
    }
    /// <summary>
    /// The model is built through the AlertEventArgs constructor, not through an object
    /// initializer.
    /// </summary>
    public static AlertEventArgs ToModel(this AlertEventArgsDto dto)
    {
        return new AlertEventArgs(dto.security.ToModel(), dto.type);
    }
}
