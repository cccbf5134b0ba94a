/*
 * Requires a push-record query to carry a user and both ends of its time range.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 预警推送记录获取参数验证器
    /// </summary>
    public class WarnPushRecordGetDtoValidator : AbstractValidator<WarnPushRecordGetDto>
    {
        public WarnPushRecordGetDtoValidator()
        {
            RuleFor(t => t.UserId).NotEmpty();
            // Only presence is checked; no rule compares StartTime with EndTime, so a start after
            // the end still passes.
            RuleFor(t => t.StartTime).NotEmpty();
            RuleFor(t => t.EndTime).NotEmpty();
        }
    }
}
