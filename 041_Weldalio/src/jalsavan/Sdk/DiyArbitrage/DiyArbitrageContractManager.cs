using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// The user's custom arbitrage combinations (securities of the custom arbitrage market): kept
    /// in the configuration store (DiyArbitrageContractConfig), looked up by security, made, changed
    /// and deleted. A combination being saved is Calculating (its data handlers show a progress bar)
    /// until the store has it, then Completed; the quote server that computes the spread's
    /// quotes from the formula is not part of this program.
    /// </summary>
    public static class DiyArbitrageContractManager
    {
        private static readonly object sync = new object();
        private static readonly ConcurrentDictionary<string, DiyArbitrageCalculateResult> results =
            new ConcurrentDictionary<string, DiyArbitrageCalculateResult>();

        /// <summary>A combination's data is being computed: the security and its progress (0-100).</summary>
        public static event Action<Security, double> DiyArbitrageDataCalculating;

        /// <summary>A combination's data is ready.</summary>
        public static event Action<Security> DiyArbitrageDataReady;

        private static List<DiyArbitrageContract> Contracts =>
            AppService.ConfigAccessor.Get<DiyArbitrageContractConfig>().Contracts;

        private static bool IsOf(DiyArbitrageContract contract, Security security)
        {
            return security.Market.IsDiyArbitrageMarket() && contract.Code == security.Code.ToString();
        }

        private static DiyArbitrageContract Find(Security security)
        {
            if (security == null)
            {
                return null;
            }

            lock (sync)
            {
                return Contracts.FirstOrDefault(c => IsOf(c, security));
            }
        }

        /// <summary>
        /// The security's combination; one with no name and no formula for a security that is none
        /// of the user's, so that callers fall back to the quote's name.
        /// </summary>
        public static DiyArbitrageContract TryGetDiyArbitrageContract(Security security)
        {
            return Find(security) ?? new DiyArbitrageContract { Code = security?.Code.ToString() };
        }

        public static Task<DiyArbitrageContract> GetDiyArbitrageContract(Security security)
        {
            return Task.Run(() => TryGetDiyArbitrageContract(security));
        }

        /// <summary>The combination's formula as the code column shows it; empty for none.</summary>
        public static string TryGetInFixShowTip(Security security)
        {
            return Find(security)?.Formula ?? string.Empty;
        }

        public static Task<string> GetInFixShowTip(Security security)
        {
            return Task.Run(() => TryGetInFixShowTip(security));
        }

        public static Task<bool> Contains(Security security)
        {
            return Task.Run(() => Find(security) != null);
        }

        /// <summary>The user's combinations as securities, in the order they were made.</summary>
        public static Task<List<Security>> GetDiyArbitrageSecurityList()
        {
            return Task.Run(() =>
            {
                lock (sync)
                {
                    return Contracts.Select(c => c.Security).ToList();
                }
            });
        }

        public static DiyArbitrageCalculateResult GetDiyArbitrageCalculateResult(Security security)
        {
            if (security != null && results.TryGetValue(security.ToString(), out var result))
            {
                return result;
            }

            return new DiyArbitrageCalculateResult { Status = CalculateStatus.None };
        }

        public static Task DeleteDiyArbitrage(Security security)
        {
            return DeleteDiyArbitrageRange(new[] { security });
        }

        /// <summary>Removes the given combinations (other securities are passed over) and saves.</summary>
        public static Task DeleteDiyArbitrageRange(IEnumerable<Security> securities)
        {
            var list = securities?.Where(s => s != null).ToList() ?? new List<Security>();
            return Task.Run(() =>
            {
                lock (sync)
                {
                    var config = AppService.ConfigAccessor.Get<DiyArbitrageContractConfig>();
                    if (config.Contracts.RemoveAll(c => list.Any(s => IsOf(c, s))) > 0)
                    {
                        AppService.ConfigAccessor.Set(config);
                    }
                }

                foreach (var security in list)
                {
                    results.TryRemove(security.ToString(), out _);
                }
            });
        }

        /// <summary>
        /// Why a combination cannot be saved, or null when it can: a name is needed, and no other
        /// combination may have it; the formula must be a sum, difference, product or quotient of
        /// numbers and contract codes (brackets allowed) with two contracts or more.
        /// </summary>
        public static string CheckDiyArbitrage(string name, string formula, string code = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "请输入组合名称";
            }

            lock (sync)
            {
                if (Contracts.Any(c => c.Name == name.Trim() && c.Code != code))
                {
                    return "组合名称已存在";
                }
            }

            var legs = GetLegs(formula);
            if (legs == null)
            {
                return "组合公式有误";
            }

            return legs.Distinct(StringComparer.OrdinalIgnoreCase).Count() < 2 ? "组合至少需要两个合约" : null;
        }

        /// <summary>
        /// Saves a combination: a new one (no code) takes the next number after the highest code
        /// held; a known code is changed in place. Checked as <see cref="CheckDiyArbitrage"/> says;
        /// an unfit one throws ArgumentException with the reason.
        /// </summary>
        public static Task<Security> SaveDiyArbitrage(string code, string name, string formula)
        {
            var error = CheckDiyArbitrage(name, formula, code);
            if (error != null)
            {
                throw new ArgumentException(error);
            }

            return Task.Run(() =>
            {
                DiyArbitrageContract contract;
                lock (sync)
                {
                    var config = AppService.ConfigAccessor.Get<DiyArbitrageContractConfig>();
                    contract = code == null ? null : config.Contracts.FirstOrDefault(c => c.Code == code);
                    if (contract == null)
                    {
                        int next = config.Contracts.Select(c => int.TryParse(c.Code, NumberStyles.None, CultureInfo.InvariantCulture, out int n) ? n : 0)
                                                   .DefaultIfEmpty(0).Max() + 1;
                        contract = new DiyArbitrageContract { Code = next.ToString(CultureInfo.InvariantCulture) };
                        config.Contracts.Add(contract);
                    }

                    contract.Name = name.Trim();
                    contract.Formula = formula.Replace(" ", string.Empty);
                    Report(contract.Security, CalculateStatus.Calculating, 0);
                    AppService.ConfigAccessor.Set(config);
                }

                Report(contract.Security, CalculateStatus.Completed, 100);
                return contract.Security;
            });
        }

        private static void Report(Security security, CalculateStatus status, double progress)
        {
            results[security.ToString()] = new DiyArbitrageCalculateResult { Status = status, ProgressValue = progress };
            if (status == CalculateStatus.Calculating)
            {
                DiyArbitrageDataCalculating?.Invoke(security, progress);
            }
            else
            {
                DiyArbitrageDataReady?.Invoke(security);
            }
        }

        /// <summary>The contract codes of an infix formula in the order written; null when it does not parse.</summary>
        public static List<string> GetLegs(string formula)
        {
            var legs = new List<string>();
            var text = (formula ?? string.Empty).Replace(" ", string.Empty);
            int pos = 0;
            if (text.Length == 0 || !Expression(text, ref pos, legs) || pos != text.Length)
            {
                return null;
            }

            return legs;
        }

        private static bool Expression(string text, ref int pos, List<string> legs)
        {
            if (!Term(text, ref pos, legs))
            {
                return false;
            }

            while (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
            {
                pos++;
                if (!Term(text, ref pos, legs))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool Term(string text, ref int pos, List<string> legs)
        {
            if (!Factor(text, ref pos, legs))
            {
                return false;
            }

            while (pos < text.Length && (text[pos] == '*' || text[pos] == '/'))
            {
                pos++;
                if (!Factor(text, ref pos, legs))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool Factor(string text, ref int pos, List<string> legs)
        {
            if (pos < text.Length && text[pos] == '-')
            {
                pos++;
            }

            if (pos >= text.Length)
            {
                return false;
            }

            char first = text[pos];
            if (first == '(')
            {
                pos++;
                if (!Expression(text, ref pos, legs) || pos >= text.Length || text[pos] != ')')
                {
                    return false;
                }

                pos++;
                return true;
            }

            int start = pos;
            if (char.IsDigit(first))
            {
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                {
                    pos++;
                }

                return double.TryParse(text.Substring(start, pos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _);
            }

            if (!char.IsLetter(first))
            {
                return false;
            }

            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '.'))
            {
                pos++;
            }

            legs.Add(text.Substring(start, pos - start));
            return true;
        }
    }
}
