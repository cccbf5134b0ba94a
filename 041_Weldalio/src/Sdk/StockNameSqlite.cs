/*
 * Keeps a local SQLite cache of security codes and names per market, and uses it both to decide
 * how much to fetch from the data center and to fill the in-memory data pool. A singleton creates
 * the database file and the Stocks table on first use. The request methods count the cached rows
 * per market and pick out cached names that start with N, C, XD or XR or contain a question mark.
 * They then request either the whole market or only those securities, store the rows with INSERT
 * OR REPLACE and read them back into DataPool by market ID. Each method opens its own connection
 * from a lazily built connection string.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Models;
using Weldalio.MarketData.Registry;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Weldalio.Sdk;
public class StockNameSqlite
{
    /// <summary>
    /// Created when the type is initialized; the constructor runs InitData, so the database file
    /// and the Stocks table exist before any caller gets Instance.
    /// </summary>
    private static readonly StockNameSqlite _instance = new StockNameSqlite();
    public static StockNameSqlite Instance => _instance;
    /// <summary>
    /// Only a file name; ConnectionString joins it to DirectoryPath.
    /// </summary>
    private string dbPath = "stocks.db";
    private string _directorypath = string.Empty;
    /// <summary>
    /// On its first read, resolves a "stockname" folder beside the entry assembly and creates it if
    /// missing; later reads return the cached path.
    /// </summary>
    private string DirectoryPath
    {
        get
        {
            if(string.IsNullOrEmpty(_directorypath))
            {
                var executablePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); // 执行文件路径
                _directorypath = Path.Combine(executablePath, "stockname");
                if (!Directory.Exists(_directorypath))
                {
                    Directory.CreateDirectory(_directorypath);
                }
            }
            
            return  _directorypath;
        }
    }

    private SQLiteConnectionStringBuilder? _connectionString;
    /// <summary>
    /// On its first read, creates an empty database file if none exists and builds a UTF-8, version
    /// 3 connection string; later reads reuse it without checking the file again.
    /// </summary>
    private SQLiteConnectionStringBuilder ConnectionString
    {
        get
        {
            if (_connectionString == null)
            {
                var filePath = Path.Combine(this.DirectoryPath, dbPath);

                if (!File.Exists(filePath))
                {
                    SQLiteConnection.CreateFile(filePath);
                }

                _connectionString = new SQLiteConnectionStringBuilder
                {
                    DataSource = filePath,
                    UseUTF16Encoding = false,
                    Version = 3,
                };
            }
            return _connectionString;
        }
    }

    private StockNameSqlite()
    {
        InitData();
    }

    /// <summary>
    /// Walks every server group whose supported markets include any where IsOneOfHongkong is true,
    /// expanding them into sub-market IDs through GetMarketCategory; markets with no category add
    /// nothing.
    /// </summary>
    public async Task RequestStockName()
    {
        foreach (var key in DataCenter.Current.ServerGroupsV1)
        {
            IEnumerable<Market> supportMarket = key.SupportedMarkets.Where(it => it.IsOneOfHongkong());

            if (supportMarket.Any())
            {
                var queryMarket = new List<string>();
                foreach (var it in supportMarket)
                {
                    MarketCategory? marketOptions = MarketDataService.Instance.GetMarketCategory(it.OldIdOrNewMarket);
                    if (marketOptions != null)
                    {
                        queryMarket.AddRange(marketOptions.SubMarketIds);
                    }
                }

                // Both lookups cover the same sub-market IDs, so every ID has a row count and a
                // list of flagged securities, which may be empty.
                var cachedNums = QueryCachedSecurityNum(queryMarket);


                var needRequestSecurities = QueryRequestSecurities(queryMarket);
                var updateList = new List<Dictionary<QuoteField, object>>();
                var responses = new List<DataResponseV1>();
                for (var i = 0; i < queryMarket.Count; i++)
                {
                    if (needRequestSecurities.TryGetValue(queryMarket[i], out var s))
                    {
                        cachedNums.TryGetValue(queryMarket[i], out var num);
                        // A market that already has cached rows but no flagged names is treated as
                        // current and is not requested.
                        if (num > 0 && s.Count <= 0)
                        {
                            continue;
                        }

                        // Requests the whole market when nothing is flagged (after the skip above,
                        // this means an empty cache), when flagged names exceed three quarters of
                        // the cached rows, or when 5000 or more are flagged; for example, with
                        // 1000 cached, 800 flagged gives 750 < 800 and a full request, while 700
                        // flagged gives a partial one.
                        if (s.Count <= 0 || 0.75 * num < s.Count || s.Count >= 5000)
                        {
                            var response = await DataCenter.Current.RequestStockNameInitV1Async(new List<Market> { Market.Parse(queryMarket[i]) }, new List<QuoteField> { QuoteFields.security_name, QuoteFields.full_code });
                            responses.Add(response);
                            updateList.AddRange(response.AsListDictionary());
                        }
                        else
                        {
                            // Requests names for the flagged securities only.
                            var response = await DataCenter.Current.RequestStockNameV1Async(Market.Parse(queryMarket[i]), s, new List<QuoteField> { QuoteFields.security_name, QuoteFields.full_code });
                            responses.Add(response);
                            updateList.AddRange(response.AsListDictionary());
                        }
                    }
                }
                // All fetched rows for this server group are written in one transaction before
                // they are read back into the pool, so the pool is filled from the database rather
                // than straight from the responses; when the write fails, the fetched names are
                // merged into the pool after it, so they are not lost.
                bool saved = InsertOrUpdateSecurities(updateList);
                await MergeDataPool(queryMarket);
                if (!saved)
                {
                    responses.ForEach(it => it.AsMergeDataPool());
                }
            }
        }
    }

    /// <summary>
    /// Requests one market, adding the caller's securities to the flagged ones; unlike the batch
    /// method it never skips the market.
    /// </summary>
    public async Task RequestStockName(Market market, IReadOnlyCollection<Security>? addSecurities)
    {
        var marketList = new List<Market>{market };
        var securities = new List<Security>();
        if (addSecurities != null)
        {
            securities.AddRange(addSecurities);
        }

        var codes = this.QueryCachedSecurityNum(marketList.Select(it => it.OldIdOrNewMarket));
        var result = this.QueryRequestSecurities(marketList.Select(it => it.OldIdOrNewMarket));
        if (result.TryGetValue(market.OldIdOrNewMarket, out var s))
        {
            securities.AddRange(s);
        }

        codes.TryGetValue(market.OldIdOrNewMarket, out var num);
        DataResponseV1? response = null;
        // With an empty cache and nothing to add, 0 < 0 is false, so the partial request is sent
        // with an empty security list.
        if (0.75 * num < securities.Count || securities.Count >= 5000)
        {
            response = await DataCenter.Current.RequestStockNameInitV1Async(new List<Market> { market }, new List<QuoteField> { QuoteFields.security_name, QuoteFields.full_code });
        }
        else
        {
            response = await DataCenter.Current.RequestStockNameV1Async(market, securities, new List<QuoteField> { QuoteFields.security_name, QuoteFields.full_code });
        }
        // Here the pool is filled straight from the response before the write, and the write's
        // result is not used.
        response.AsMergeDataPool();
        InsertOrUpdateSecurities(response.AsListDictionary());
    }

    /// <summary>
    /// Each row's market ID comes from parsing its full code; the Code column stores the full code
    /// string, and an existing (MarketID, Code) row has its name replaced.
    /// </summary>
    public bool InsertOrUpdateSecurities(List<Dictionary<QuoteField, object>> fieldDicList)
    {
        try
        {
            using (var connection = new SQLiteConnection(ConnectionString.ToString()))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    using (var command = connection.CreateCommand())
                    {

                        command.Transaction = transaction;

                        command.CommandText = "INSERT OR REPLACE INTO Stocks (MarketID, Code, Name) VALUES ($marketId, $code, $name)";
                        for (int i = 0; i < fieldDicList.Count; i++)
                        {
                            var it = fieldDicList[i];
                            // A row without full_code or security_name makes the indexer throw,
                            // which ends the loop and lands in the catch below.
                            var security = Security.FromString(it[QuoteFields.full_code]?.ValueAsString());
                            command.Parameters.AddWithValue("$marketId", security.Market.OldIdOrNewMarket);
                            command.Parameters.AddWithValue("$code", it[QuoteFields.full_code]?.ValueAsString());
                            command.Parameters.AddWithValue("$name", it[QuoteFields.security_name]?.ValueAsString());

                            command.ExecuteNonQuery();
                            // Clearing is needed because the same command is reused; without it
                            // the next row would add its parameters a second time.
                            command.Parameters.Clear();
                        }
                        transaction.Commit();
                    }
                }
                Logger.Info($"✅ Insert or update {fieldDicList.Count}", true);
            }

            return true;
        }
        catch (Exception ex)
        {
            // Any failure rolls back the whole batch, since the transaction is disposed
            // uncommitted, is logged and is reported to the caller as false.
            Logger.Error($"Message : {ex.Message}", true);
            return false;
        }
    }

    /// <summary>
    /// Returns without opening the database when the list is null or empty.
    /// </summary>
    public async Task MergeDataPool(IEnumerable<string>? marketList)
    {
        if (marketList == null || !marketList.Any())
        {
            return;
        }
        using (var connection = new SQLiteConnection(ConnectionString.ToString()))
        {
            connection.Open();
            foreach (var marketId in marketList)
            {
                // Reads every cached row of the market and merges each code and name into
                // DataPool, under the security parsed from the stored code.
                var selectCommand = connection.CreateCommand();
                selectCommand.CommandText = "SELECT Code, Name FROM Stocks WHERE MarketID = $marketId";
                selectCommand.Parameters.AddWithValue("$marketId", marketId ?? "");

                using var reader = await selectCommand.ExecuteReaderAsync();
                Logger.Info($"🔍 MergeDataPool: {reader.FieldCount}", true);


                var fieldPairs = new Dictionary<QuoteField, object>();
                while (reader.Read())
                {
                    // A single dictionary is refilled for each row instead of being created anew.
                    fieldPairs.Clear();
                    fieldPairs[QuoteFields.full_code] = reader.GetString(0);
                    fieldPairs[QuoteFields.security_name] = reader.GetString(1);

                    DataPool.MergeDataTable(Security.FromString(reader.GetString(0)), fieldPairs);
                }
            }
        }
    }

    /// <summary>
    /// Returns an entry for every market passed in, with an empty list when no names match.
    /// </summary>
    public IDictionary<string, IList<Security>> QueryRequestSecurities(IEnumerable<string> marketList)
    {
        using (var connection = new SQLiteConnection(ConnectionString.ToString()))
        {
            connection.Open();
            var list = new Dictionary<string, IList<Security>>();
            foreach (var market in marketList)
            {
                list[market] = new List<Security>();
                var selectCommand = connection.CreateCommand();
                // In SQLite LIKE, only % and _ are wildcards, so "%?%" matches names that contain
                // a literal question mark; the other four patterns match name prefixes, ignoring
                // ASCII case.
                selectCommand.CommandText = "SELECT Code, Name FROM Stocks WHERE MarketID = $marketId AND (Name LIKE $kw OR Name LIKE $kw1 OR Name LIKE $kw2 OR Name LIKE $kw3 OR Name LIKE $kw4 )";
                selectCommand.Parameters.AddWithValue("$kw1", "N%");
                selectCommand.Parameters.AddWithValue("$kw2", "C%");
                selectCommand.Parameters.AddWithValue("$kw3", "XD%");
                selectCommand.Parameters.AddWithValue("$kw", "XR%");
                selectCommand.Parameters.AddWithValue("$kw4", "%?%");
                selectCommand.Parameters.AddWithValue("$marketId", market ?? "");
                using var reader = selectCommand.ExecuteReader();
                Logger.Info($"🔍 QueryRequestSecurities: {reader.FieldCount}", true);
                while (reader.Read())
                {
                    var security = Security.FromString(reader.GetString(0));
                    list[market].Add(security);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Returns a row count for every market passed in; a count that does not parse as an int is
    /// stored as 0.
    /// </summary>
    public IDictionary<string, int> QueryCachedSecurityNum(IEnumerable<string> marketList)
    {
        using (var connection = new SQLiteConnection(ConnectionString.ToString()))
        {
            connection.Open();
            var list = new Dictionary<string, int>();
            foreach (var market in marketList)
            {
                var selectCommand = connection.CreateCommand();
                selectCommand.CommandText = "SELECT COUNT(*) FROM Stocks WHERE MarketID = $marketId";
                selectCommand.Parameters.AddWithValue("$marketId", market);
                // COUNT(*) returns an integer object, so it is turned into a string before
                // parsing.
                var count = selectCommand.ExecuteScalar();
                if (int.TryParse(count.ValueAsString(), out var c))
                {
                    list[market] = c;
                }
                else
                {
                    list[market] = 0;
                }
            }
            return list;
        }
    }
    /// <summary>
    /// CREATE TABLE IF NOT EXISTS keeps the existing rows across runs, and the composite key on
    /// market and code is what lets INSERT OR REPLACE overwrite a name instead of adding a
    /// duplicate.
    /// </summary>
    public void InitData()
    {
        Logger.Info($"StockNameSqlite InitData start!", true);
        using (var connection = new SQLiteConnection(ConnectionString.ToString()))
        {
            connection.Open();

            var command = connection.CreateCommand();
            command.CommandText = @"
                CREATE TABLE IF NOT EXISTS Stocks (
                    MarketID TEXT NOT NULL,
                    Code TEXT NOT NULL,
                    Name TEXT NOT NULL,
                    PRIMARY KEY (MarketID, Code) -- 联合主键，确保每个市场中的股票代码唯一
                );
                ";
            command.ExecuteNonQuery();

            Logger.Info($"StockNameSqlite InitData done!", true);
        }
    }
}
