using Weldalio.Core;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// A security as it crosses the service boundary: its market and code as text.
    /// </summary>
    public class SecurityDto
    {
        public string Market { get; set; } = string.Empty;

        public string Code { get; set; } = string.Empty;
    }

    /// <summary>
    /// Conversions between a security and its transfer form.
    /// </summary>
    public static class SecurityDtoExtensions
    {
        /// <summary>A null security gives null; a bad one gives empty market and code.</summary>
        public static SecurityDto ToDto(this Security security)
        {
            if (security == null) return null;
            return new SecurityDto
            {
                Market = security.Market?.ToString() ?? string.Empty,
                Code = security.Code?.ToString() ?? string.Empty
            };
        }

        /// <summary>An empty code gives the shared bad security.</summary>
        public static Security ToModel(this SecurityDto dto)
        {
            if (string.IsNullOrEmpty(dto.Code)) return Security.BadSecurity;
            return new Security(dto.Market ?? string.Empty, dto.Code);
        }
    }
}
