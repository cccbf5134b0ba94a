using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 推送配置参数验证器
    /// </summary>
    public class WarnPushSettingDtoValidator : AbstractValidator<WarnPushSettingDto>
    {
        public WarnPushSettingDtoValidator(WeldalioWarnPushSettingDtoValidator weldalioValidator)
        {
            // Weldalio must be present; when present, its own Status rule also applies.
            RuleFor(t => t.Weldalio).NotEmpty().SetValidator(weldalioValidator);
        }
    }
}
