/*
 * Rejects a single-stock warning config lookup unless it carries a UserId.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 单只股票预警配置获取参数验证器
    /// </summary>
    public class StockWarnDataGetDtoValidator : AbstractValidator<StockWarnDataGetDto>
    {
        public StockWarnDataGetDtoValidator()
        {
            // NotEmpty fails on null, empty or whitespace strings and on a type's default value.
            RuleFor(t => t.UserId).NotEmpty();
        }
    }
}
