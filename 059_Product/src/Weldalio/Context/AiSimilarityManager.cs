/*
 * Implements the AI similarity contract, but GetSimilarStocks throws NotSupportedException for
 * every security, so it never returns data.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace Weldalio.Context
{
    public class AiSimilarityManager : IAiSimilarityManager
    {
        public event Action<Security, IReadOnlyCollection<AiSimilarityData>> OnSimilarDataReady;
        Dictionary<Security,List<AiSimilarityData>> _similarSecuritiesCache = new Dictionary<Security, List<AiSimilarityData>>();
        public IReadOnlyCollection<AiSimilarityData> GetSimilarStocks(Security security)
        {
            throw new NotSupportedException();
        }
    }
}
