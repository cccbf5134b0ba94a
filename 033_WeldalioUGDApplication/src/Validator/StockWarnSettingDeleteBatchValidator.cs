/*
 * Requires a batch-delete request to name a user and at least one warning id.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 股票预警配置批量删除验证器
    /// </summary>
    public class StockWarnSettingDeleteBatchValidator : AbstractValidator<StockWarnDeleteBatchDto>
    {
        public StockWarnSettingDeleteBatchValidator()
        {
            RuleFor(t => t.UserId).NotEmpty();
            // A null or zero-element WarnIds fails; duplicate ids are not checked.
            RuleFor(t => t.WarnIds).NotEmpty();
        }
    }
}
