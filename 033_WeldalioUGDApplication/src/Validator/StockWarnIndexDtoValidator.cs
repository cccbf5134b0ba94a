/*
 * Per-index validator that the setting validator runs on each WarnIndexs element; it declares no
 * rules, so every index passes.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 股票预警指标配置参数验证器
    /// </summary>
    public class StockWarnIndexDtoValidator : AbstractValidator<StockWarnIndexDto>
    {
        public StockWarnIndexDtoValidator() { }
    }
}
