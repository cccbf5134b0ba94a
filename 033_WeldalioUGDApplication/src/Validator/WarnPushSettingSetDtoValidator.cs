/*
 * FluentValidation rule for WarnPushSettingSetDto: UserId must be non-empty, so a null, empty or
 * default value fails.
 */
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Validator
{
  public class WarnPushSettingSetDtoValidator : AbstractValidator<WarnPushSettingSetDto>
  {
    public WarnPushSettingSetDtoValidator()
    {
      RuleFor(t => t.UserId).NotEmpty();
    }
  }
}
