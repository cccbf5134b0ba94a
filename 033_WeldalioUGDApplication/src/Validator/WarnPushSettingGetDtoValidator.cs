/*
 * FluentValidation rule for WarnPushSettingGetDto: UserId must be non-empty, so a null, empty or
 * default value fails.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Validator
{
  public class WarnPushSettingGetDtoValidator : AbstractValidator<WarnPushSettingGetDto>
  {
    public WarnPushSettingGetDtoValidator()
    {
      RuleFor(t => t.UserId).NotEmpty();
    }
  }
}
