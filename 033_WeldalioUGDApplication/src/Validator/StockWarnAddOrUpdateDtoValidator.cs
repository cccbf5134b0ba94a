/*
 * Validates a stock-warning create-or-update request by requiring its Info payload and handing
 * that payload to the injected setting validator, so nested rules run in one pass.
 */
using FluentValidation;
using Domain.Shared;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 股票预警新建或更新参数验证器
    /// </summary>
    public class StockWarnAddOrUpdateDtoValidator : AbstractValidator<StockWarnAddOrUpdateDto>, ISingletonService
    {
        public StockWarnAddOrUpdateDtoValidator(StockWarnSettingDtoValidator settingValidator)
        {
            // A null Info fails NotEmpty, and the setting validator runs only on a non-null Info.
            RuleFor(t => t.Info).NotEmpty().SetValidator(settingValidator);
        }
    }
}
