using Weldalio.Core;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// A period as it crosses the service boundary: its id and name.
    /// </summary>
    public class PeriodDto
    {
        public int Id { get; set; }

        public string Name { get; set; } = string.Empty;
    }

    /// <summary>
    /// Conversions between a period and its transfer form.
    /// </summary>
    public static class PeriodDtoExtensions
    {
        /// <summary>A null period gives null.</summary>
        public static PeriodDto ToDto(this Period period)
        {
            if (period == null) return null;
            return new PeriodDto { Id = period.Id(), Name = period.name ?? string.Empty };
        }

        /// <summary>A null form gives the bad period.</summary>
        public static Period ToModel(this PeriodDto dto)
        {
            if (dto == null) return Period._bad_value;
            return new Period(dto.Id, dto.Name);
        }
    }
}
