/*
 * Checks the platform push settings nested under WarnPushSettingDto.Weldalio, requiring a Status.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Validator
{
    /// <summary>
    /// 平台预警推送配置验证器
    /// </summary>
    public class WeldalioWarnPushSettingDtoValidator : AbstractValidator<WeldalioWarnPushSettingDto>
    {
        public WeldalioWarnPushSettingDtoValidator()
        {
            // NotEmpty also rejects the type's default value, so a Status left unset fails.
            RuleFor(t => t.Status).NotEmpty();
        }
    }
}
