/*
 * Requires Code, CondId and MarketCode on a default-value request.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 默认值获取参数验证器
    /// </summary>
    public class StockWarnDefaultValueGetDtoValidator : AbstractValidator<StockWarnDefaultValueGetDto>
    {
        public StockWarnDefaultValueGetDtoValidator()
        {
            // Each rule runs on its own, so a request missing all three fields reports three
            // errors rather than stopping at the first.
            RuleFor(t => t.Code).NotEmpty();
            RuleFor(t => t.CondId).NotEmpty();
            RuleFor(t => t.MarketCode).NotEmpty();
        }
    }
}
