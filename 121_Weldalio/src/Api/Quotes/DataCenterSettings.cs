/*
 * Holds the application ability used by the quotes data center.
 */
using Weldalio.Core.Interfaces;

namespace Weldalio.Api.Quotes;

public class DataCenterSettings
{
    public IApplicationAbility ApplicationAbility { get; set; }
}
