/*
 * Joins the configured base URL and an endpoint key with one slash, so base "B" and key "k" give
 * "B/k", with no trimming of either part.
 */
using Domain.Shared.Const;

namespace Weldalio.UGD.Domain.DomainService
{
    public static class WarnUrlExtensions
    {
        public static string GetWarnUrl(this string apiKey)
        {
            return $"{Configs.WarnUrl}/{apiKey}";
        }
    }
}
