/*
 * Validates one stock warning setting: a code, at least one warning index with each checked by the
 * index validator, and its push setting checked by the push validator.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 股票预警配置参数验证器
    /// </summary>
    public class StockWarnSettingDtoValidator : AbstractValidator<StockWarnSettingDto>
    {
        public StockWarnSettingDtoValidator(StockWarnIndexDtoValidator indexValidator,
            WarnPushSettingDtoValidator pushValidator)
        {
            RuleFor(t => t.Code).NotEmpty();
            // An empty list fails NotEmpty, and ForEach applies the index validator to each
            // element.
            RuleFor(t => t.WarnIndexs).NotEmpty().ForEach(t =>
            {
                t.SetValidator(indexValidator);
            });
            // No NotEmpty here, so a null PushSetting passes; the push validator runs only on a
            // non-null value.
            RuleFor(t => t.PushSetting).SetValidator(pushValidator);
        }
    }
}
