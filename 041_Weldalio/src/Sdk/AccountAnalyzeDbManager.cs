/*
 * Stores settlement data per account in a local SQLite file, users/AccountAnalyze/Settlement.db,
 * through a lazily created singleton. The constructor builds the connection string, ensures the
 * directory exists and creates six tables. Five of them, named after SettlementType values, share
 * ID, AccountKey, Date and Content columns; the sixth, Account, holds account descriptions.
 * Content is AES-encrypted by Insert and decrypted only by the date-range Query; the single-date
 * Query returns it as stored. Rows are keyed by the string from GetAccountKey, most writes take
 * the static _objLock, and every call opens its own connection.
 */
using System;
using System.IO;
using Weldalio.Util;
using System.Collections.Generic;
using System.Data;
using Weldalio.Util.Database;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class AccountAnalyzeDbManager
    {
        /// <summary>
        /// Used by both Insert and the date-range Query; if it differs from the key used to write a
        /// row, decryption fails and that row's Content is logged and left as stored.
        /// </summary>
        public const string Key = "YOUR_AES_KEY_16B";
        static object _objLock = new object();
        private readonly string _configPath;
        private readonly string _configDirectory;

        /// <summary>
        /// Volatile so the unlocked first check in Instance sees a fully constructed object.
        /// </summary>
        static volatile AccountAnalyzeDbManager _instance;
        /// <summary>
        /// The constructor calls InitDB, which replaces this with a connection string built from
        /// _configPath before any query runs.
        /// </summary>
        string _connectString = "Data Source=.;";
        /// <summary>
        /// Tables that share the Content schema; CreateDbTables and ExistLocalCache iterate this
        /// list, while Account is created and queried separately.
        /// </summary>
        readonly List<SettlementType> _tableNameList = new List<SettlementType>()
        {
            SettlementType.BankFuturesSerial,
            SettlementType.Asset,
            SettlementType.PositionDetail,
            SettlementType.TradeDetail,
            SettlementType.ClosePosition
        };

        AccountAnalyzeDbManager()
        {
            _configDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "AccountAnalyze");
            _configPath = Path.Combine(_configDirectory, "Settlement.db");
            InitDB();
        }

        public static AccountAnalyzeDbManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AccountAnalyzeDbManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Order matters: the directory must exist before CreateDbTables can create the database
        /// file inside it.
        /// </summary>
        private void InitDB()
        {
            var builder = new SQLiteConnectionStringBuilder
            {
                DataSource = this._configPath
            };

            this._connectString = builder.ToString();
            if (!Directory.Exists(_configDirectory))
            {
                Directory.CreateDirectory(_configDirectory);
            }
            CreateDbTables();
        }

        private void CreateDbTables()
        {
            try
            {
                
                // The file is created only when absent, and CREATE TABLE IF NOT EXISTS leaves
                // existing tables and rows untouched on later startups.
                if (!File.Exists(_configPath))
                {
                    SQLiteConnection.CreateFile(_configPath);
                }
                using (IDbConnection conn = new SQLiteConnection(_connectString))
                {
                    foreach (var type in _tableNameList)
                    {
                        // The table name is the enum name, so SettlementType.Asset maps to a table
                        // called Asset.
                        string sql = $"CREATE TABLE IF NOT EXISTS {type.ToString()} (" +
                                   "ID             INTEGER        PRIMARY KEY AUTOINCREMENT," +
                                   "AccountKey  VARCHAR (64)  NOT NULL," +
                                   "Date        VARCHAR (64)," +
                                   "Content TEXT)";
                        conn.Execute(sql);
                    }
                    var sqlAccount = $"CREATE TABLE IF NOT EXISTS {SettlementType.Account.ToString()} (" +
                                   "ID             INTEGER        PRIMARY KEY AUTOINCREMENT," +
                                   "AccountKey  VARCHAR (64)  NOT NULL," +
                                   "AccountName VARCHAR (64)," +
                                   "Currency VARCHAR (64)," +
                                   "ZhuBi VARCHAR (64))";
                    conn.Execute(sqlAccount);
                }
            }
            catch (Exception e)
            {
                // Setup errors are only logged, so the singleton is still built and later calls
                // meet the failure on their own.
                LogHelper.Trade.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Upsert under _objLock: it looks for rows with the same AccountKey and Date, then updates
        /// them if any exist, or else inserts a new row. It returns the affected-row count, or -1
        /// after logging an error.
        /// </summary>
        public int Insert(SettlementType settleType, SettlementDBModel model)
        {
            try
            {
                lock (_objLock)
                {
                    string tableName = settleType.ToString();
                    var list=Query(settleType, model.AccountKey,model.Date);
                    if (!string.IsNullOrEmpty(model.Content))
                    {
                        // Encryption rewrites the caller's model in place, so after Insert
                        // model.Content holds the encrypted text; a null or empty Content is
                        // stored unchanged.
                        model.Content = Cryptography.AESEncrypt(Key, model.Content,"0000000000000000",true);
                    }
                    if (list.Any())
                    {
                        // Update takes _objLock again on the same thread; Monitor locks are
                        // re-entrant, so this does not block.
                        return Update(settleType, model);
                    }
                    else
                    {
                        using (IDbConnection conn = new SQLiteConnection(_connectString))
                        {
                            var sql = $"Insert into {tableName}(AccountKey,Date,Content) values(@AccountKey,@Date,@Content)";
                            return conn.Execute(sql, model);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Matches on AccountKey and Date, so in practice only Content changes. Update does not
        /// encrypt, so any caller other than Insert must pass Content already in its stored form.
        /// </summary>
        public int Update(SettlementType settleType, SettlementDBModel model)
        {
            string tableName = settleType.ToString();
            try
            {
                using (IDbConnection conn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        string sql =
                            $"update {tableName} set AccountKey=@AccountKey,Date=@Date,Content=@Content where AccountKey=@AccountKey and Date=@Date";
                        return conn.Execute(sql, model);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Without a date the filter is AccountKey alone and every date matches. Content is
        /// returned undecrypted, and an empty result becomes an empty list, never null.
        /// </summary>
        public List<SettlementDBModel> Query(SettlementType settleType, string accountKey, string date = null)
        {
            string tableName = settleType.ToString();
            using (IDbConnection conn = new SQLiteConnection(_connectString))
            {
                string sql = $"select * from {tableName} where AccountKey=@AccountKey";
                if (date != null)
                {
                    sql = sql + " and Date=@Date";
                }
                var res = conn.Query<SettlementDBModel>(sql, new { AccountKey = accountKey, Date = date });
                if (res == null || !res.Any())
                {
                    return new List<SettlementDBModel>();
                }
                else
                {
                    return res.ToList();
                }
            }
        }

        /// <summary>
        /// Date is a VARCHAR, so the bounds are compared as text; the range holds only for a
        /// fixed-width, most-significant-first format such as yyyyMMdd.
        /// </summary>
        public List<SettlementDBModel> Query(SettlementType settleType, string accountKey, string beginDate,string endDate)
        {
            var tableName = settleType.ToString();
            using (IDbConnection conn = new SQLiteConnection(_connectString))
            {
                string sql = $"select * from {tableName} where AccountKey=@AccountKey and Date >= @BeginDate and Date <= @EndDate";
                
                var res = conn.Query<SettlementDBModel>(sql, new { AccountKey = accountKey, BeginDate = beginDate, EndDate = endDate });
                if (res == null || !res.Any())
                {
                    return new List<SettlementDBModel>();
                }
                else
                {
                    // Decrypts each row's Content in place; a failure is logged with the stored
                    // text and leaves that row as stored, without stopping the loop.
                    foreach(var item in res)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(item.Content))
                            {
                                item.Content = Cryptography.AESDecrypt(Key, item.Content, "0000000000000000", true);
                            }
                        }
                        catch(Exception e)
                        {
                            LogHelper.Trade.LogError($"{tableName} {accountKey} {beginDate} {endDate} content:{item.Content} exception:{e.ToString()}");
                        }
                    }
                    return res.ToList();
                }
            }
        }

        /// <summary>
        /// Removes every row of the account from one table, whatever its date; returns the row
        /// count or -1 on error.
        /// </summary>
        public int Delete(SettlementType settleType, string accountKey)
        {
            string tableName = settleType.ToString();
            try
            {
                using (IDbConnection conn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        string sql =
                            $"delete from {tableName} where AccountKey=@AccountKey";
                        return conn.Execute(sql, new { AccountKey = accountKey });
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and clears all six tables, Account included; a failure in
        /// one table is logged by Delete and the loop goes on.
        /// </summary>
        public async Task DeleteAllAsync(string accountKey)
        {
            await Task.Run(new Action(() =>
            {
                var list = new List<SettlementType>(6)
                {
                    SettlementType.BankFuturesSerial,
                    SettlementType.Asset,
                    SettlementType.PositionDetail,
                    SettlementType.ClosePosition,
                    SettlementType.TradeDetail,
                    SettlementType.Account,
                };
                foreach (var item in list)
                {
                    Delete(item, accountKey);
                }
            }));
        }

        /// <summary>
        /// Returns true as soon as any content table has a row for this account and date; the
        /// Account table is not checked, and a null date matches any date.
        /// </summary>
        public bool ExistLocalCache(string accountID, string qsid, string wtid, string date)
        {
            var accountKey = GetAccountKey(accountID, qsid, wtid);
            foreach (var item in _tableNameList)
            {
                if (Query(item, accountKey, date).Any())
                {
                    return true;
                }
            }
            return false;
        }

        public string GetAccountKey(string accountID, string qsid, string wtid)
        {
            // Joins the three parts with hyphens, e.g. "123", "9", "1" gives "123-9-1"; a null
            // part becomes empty, giving "123--1".
            return accountID + "-" + qsid + "-" + wtid;
        }

        /// <summary>
        /// Returns the first matching Account row, or null when there is none.
        /// </summary>
        public SettlementAccount QueryAccount(string accountKey)
        {
            using (IDbConnection conn = new SQLiteConnection(_connectString))
            {
                string sql = $"select * from {SettlementType.Account.ToString()} where AccountKey=@AccountKey";

                var res = conn.Query<SettlementAccount>(sql, new { AccountKey = accountKey });
                if (res == null || !res.Any())
                {
                    return null;
                }
                else
                {
                    return res.First();
                }
            }
        }

        /// <summary>
        /// Inserts only new accounts: a null model or an AccountKey that already exists returns -1
        /// without changing anything, and otherwise it returns the affected-row count.
        /// </summary>
        public int InsertAccount(SettlementAccount model)
        {
            try
            {
                if (model == null)
                {
                    LogHelper.Trade.LogError($"");
                    return -1;
                }
                if (QueryAccount(model.AccountKey) != null)
                {
                    return -1;
                }
                using (IDbConnection conn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        var sql = $"Insert into {SettlementType.Account.ToString()}(AccountKey,AccountName,Currency,ZhuBi) values(@AccountKey,@AccountName,@Currency,@ZhuBi)";
                        return conn.Execute(sql, model);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError(e.ToString());
                return -1;
            }
        }
    }

    /// <summary>
    /// Row shape of the five content tables; property names match the column names used for query
    /// mapping and insert parameters.
    /// </summary>
    public class SettlementDBModel
    {
        public int ID { get; set; }
        public string AccountKey { get; set; }
        public string Date { get; set; }
        public string Content { get; set; }
        public SettlementDBModel() { }
    }
}
