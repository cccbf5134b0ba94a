/*
 * Requires a MarketCode when fetching all warning index types; nothing else in the request is
 * checked.
 */
using FluentValidation;
using Domain.Shared;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 预警指标配置获取参数验证器
    /// </summary>
    public class WarnTypeGetAllDtoValidator : AbstractValidator<WarnTypeGetAllDto>, ISingletonService
    {
        public WarnTypeGetAllDtoValidator()
        {
            // If MarketCode is a string, whitespace alone also fails.
            RuleFor(t => t.MarketCode).NotEmpty();
        }
    }
}
