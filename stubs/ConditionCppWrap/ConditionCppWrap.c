/*
 * Stand-in for ConditionCppWrap.dll, the native bridge through which the simulated trade core
 * (116_FlightTradeCoreSimulation, SimTradeAdapter2 via SimTradeImport) reaches its simulation
 * counter. The real library talks to a remote simulation server, which cannot be had here; this
 * one is the counter itself, in process: it opens accounts at their first login, matches each
 * order against the reference price of its instrument, fills it, keeps positions, funds, orders,
 * trades and bank transfers, and reports everything through the callbacks registered with
 * SubRspMethod, as the JSON rows that SimTradeAdapter2 and SimTradeConvert read.
 *
 * Rules of this counter:
 * - An account is opened, with an empty balance and one account at the simulated bank holding
 *   SIM_BANK_BALANCE, at its first login; later logins must give the same password (error 131).
 * - A buy limit order at or above the reference price (a sell at or below it) fills at once, in
 *   full, at the reference price; any other order rests until it is cancelled.
 * - Opening needs margin (price x multiple x volume x margin ratio) plus commission within the
 *   available funds (error 31); closing needs that many unfrozen lots of the opposite side
 *   (error 30). Every position counts as opened today.
 * - Transfers check the bank, the fund password and the amount; bank to futures needs the bank
 *   balance, futures to bank the withdrawable funds. Refused transfers are kept in the serial too.
 * Built by stubs/ConditionCppWrap/ConditionCppWrap.targets as libConditionCppWrap.so, which Mono
 * loads for "ConditionCppWrap.dll".
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define SIM_BANK_BALANCE 1000000.0
#define MAX_ACCOUNTS 64
#define MAX_ROWS 256
#define ROW 2048

typedef void (*connected_cb)(void);
typedef void (*disconnected_cb)(int, const char *);
typedef void (*rsp_cb)(int, int, const char *, const char *, int, int);

typedef struct {
    const char *id, *exchange, *name;
    int multiple;
    double tick, long_margin, short_margin, price;
    double open_money, open_volume, close_money, close_volume, close_today_money, close_today_volume;
    const char *create, *open, *expire, *start_deliv, *end_deliv;
} instrument_t;

/* The simulated market: instruments with the reference price orders are matched against. */
static const instrument_t instruments[] = {
    {"rb2601", "SHFE", "螺纹钢2601", 10, 1, 0.10, 0.10, 3200, 0.0001, 0, 0.0001, 0, 0.0001, 0,
     "20250113", "20250116", "20260115", "20260116", "20260120"},
    {"cu2601", "SHFE", "沪铜2601", 5, 10, 0.12, 0.12, 78000, 0.00005, 0, 0.00005, 0, 0.0001, 0,
     "20241216", "20241217", "20260115", "20260116", "20260120"},
    {"m2601", "DCE", "豆粕2601", 10, 1, 0.08, 0.08, 2900, 0, 1.5, 0, 1.5, 0, 1.5,
     "20250114", "20250115", "20260115", "20260116", "20260121"},
    {"SR2601", "CZCE", "白糖601", 10, 1, 0.09, 0.09, 5600, 0, 3, 0, 3, 0, 3,
     "20250115", "20250116", "20260115", "20260116", "20260121"},
    {"IF2512", "CFFEX", "沪深300指数2512", 300, 0.2, 0.12, 0.12, 4000, 0.000023, 0, 0.000023, 0, 0.00023, 0,
     "20250421", "20250422", "20251219", "20251219", "20251219"},
    {"sc2601", "INE", "原油2601", 1000, 0.1, 0.10, 0.10, 520, 0, 20, 0, 20, 0, 0,
     "20241218", "20241219", "20251130", "20251201", "20251205"},
};
#define INSTRUMENTS ((int)(sizeof(instruments) / sizeof(instruments[0])))

static const char *BANK_ID = "1", *BANK_NAME = "模拟银行";

typedef struct { int inst, volume, frozen; double cost, margin; } position_t;
typedef struct {
    char sys_id[24], time[24], status[40], submit[4], msg[128];
    int inst, buy, offset, volume, traded;
    double price, frozen_margin, frozen_fee;
} order_t;
typedef struct { char id[24], order[24], time[24]; int inst, buy, offset, volume; double price, close_profit, fee; } trade_t;
typedef struct { char serial[24], day[16], time[16], msg[64]; int to_future, error_id; double amount; } transfer_t;

typedef struct {
    uint64_t key;
    char id[64], pwd[64], bank_account[32], confirm_date[16], confirm_time[16];
    int interface_type;
    double deposit, withdraw, close_profit, commission, frozen_margin, frozen_fee, bank_balance;
    position_t pos[INSTRUMENTS][2]; /* [instrument][0 long, 1 short] */
    order_t orders[MAX_ROWS]; int norders;
    trade_t trades[MAX_ROWS]; int ntrades;
    transfer_t transfers[MAX_ROWS]; int ntransfers;
} account_t;

static pthread_mutex_t lock;
static pthread_once_t lock_once = PTHREAD_ONCE_INIT;
static connected_cb on_connected;
static disconnected_cb on_disconnected;
static rsp_cb on_rsp;
static int connected, serial;
static account_t accounts[MAX_ACCOUNTS];
static int naccounts;

static void init_lock(void)
{
    pthread_mutexattr_t attr;
    pthread_mutexattr_init(&attr);
    pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&lock, &attr);
}
static void enter(void) { pthread_once(&lock_once, init_lock); pthread_mutex_lock(&lock); }
static int leave(int result) { pthread_mutex_unlock(&lock); return result; }

static void reply(int func, int code, const char *msg, const char *row, int request, int last)
{
    if (on_rsp) on_rsp(func, code, msg ? msg : "", row ? row : "", request, last);
}

/* Appends printf output to a row buffer of size ROW. */
static void add(char *row, const char *fmt, ...)
{
    size_t used = strlen(row);
    va_list args;
    va_start(args, fmt);
    vsnprintf(row + used, ROW - used, fmt, args);
    va_end(args);
}

/* Base64 of a text (names and messages travel encoded). */
static const char *b64(const char *text, char *out)
{
    static const char table[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    const unsigned char *s = (const unsigned char *)text;
    size_t n = strlen(text), i;
    char *o = out;
    for (i = 0; i + 2 < n; i += 3) {
        *o++ = table[s[i] >> 2];
        *o++ = table[((s[i] & 3) << 4) | (s[i + 1] >> 4)];
        *o++ = table[((s[i + 1] & 15) << 2) | (s[i + 2] >> 6)];
        *o++ = table[s[i + 2] & 63];
    }
    if (i < n) {
        *o++ = table[s[i] >> 2];
        if (i + 1 < n) {
            *o++ = table[((s[i] & 3) << 4) | (s[i + 1] >> 4)];
            *o++ = table[(s[i + 1] & 15) << 2];
        } else {
            *o++ = table[(s[i] & 3) << 4];
            *o++ = '=';
        }
        *o++ = '=';
    }
    *o = 0;
    return out;
}

static void now(const char *fmt, char *out, size_t size)
{
    time_t t = time(NULL);
    struct tm tm;
    localtime_r(&t, &tm);
    strftime(out, size, fmt, &tm);
}

static account_t *account_by_key(uint64_t key)
{
    for (int i = 0; i < naccounts; i++)
        if (accounts[i].key == key) return &accounts[i];
    return NULL;
}

static int instrument_index(const char *id)
{
    for (int i = 0; i < INSTRUMENTS; i++)
        if (id && strcmp(instruments[i].id, id) == 0) return i;
    return -1;
}

static double position_profit(const account_t *a)
{
    double profit = 0;
    for (int i = 0; i < INSTRUMENTS; i++)
        for (int side = 0; side < 2; side++) {
            const position_t *p = &a->pos[i][side];
            double value = instruments[i].price * instruments[i].multiple * p->volume;
            profit += side == 0 ? value - p->cost : p->cost - value;
        }
    return profit;
}

static double margin(const account_t *a)
{
    double sum = 0;
    for (int i = 0; i < INSTRUMENTS; i++) sum += a->pos[i][0].margin + a->pos[i][1].margin;
    return sum;
}

static double balance(const account_t *a)
{
    return a->deposit - a->withdraw + a->close_profit + position_profit(a) - a->commission;
}

static double available(const account_t *a)
{
    return balance(a) - margin(a) - a->frozen_margin - a->frozen_fee;
}

static double withdraw_quota(const account_t *a)
{
    double profit = position_profit(a), quota = available(a) - (profit > 0 ? profit : 0);
    return quota > 0 ? quota : 0;
}

static double fee(const instrument_t *in, int offset, double price, int volume)
{
    double amount = price * in->multiple * volume;
    if (offset == 0) return amount * in->open_money + volume * in->open_volume;
    if (offset == 3) return amount * in->close_today_money + volume * in->close_today_volume;
    return amount * in->close_money + volume * in->close_volume;
}

static const char *offset_name(int offset)
{
    static const char *names[] = {"OffsetFlagType_Open", "OffsetFlagType_Close", "OffsetFlagType_ForceClose",
                                  "OffsetFlagType_CloseToday", "OffsetFlagType_CloseYesterday"};
    return offset >= 0 && offset <= 4 ? names[offset] : "OffsetFlagType_Open";
}

static void order_row(const order_t *o, char *row)
{
    char msg[192];
    const instrument_t *in = &instruments[o->inst];
    row[0] = 0;
    add(row, "{\"exchange_id\":\"%s\",\"instrument_id\":\"%s\",\"comb_offset_flag\":\"%s\",", in->exchange, in->id, offset_name(o->offset));
    add(row, "\"direction\":\"%s\",\"order_status\":\"%s\",\"order_submit_status\":\"%s\",", o->buy ? "ActionType_BUY" : "ActionType_SELL", o->status, o->submit);
    add(row, "\"status_msg\":\"%s\",\"limit_price\":\"%.4f\",\"volume_total_original\":\"%d\",", b64(o->msg, msg), o->price, o->volume);
    add(row, "\"volume_traded\":\"%d\",\"insert_time\":\"%s\",\"order_sys_id\":\"%s\",\"message\":\"%s\"}", o->traded, o->time, o->sys_id,
        strcmp(o->submit, "4") == 0 ? o->msg : "");
}

static void trade_row(const trade_t *t, char *row)
{
    const instrument_t *in = &instruments[t->inst];
    row[0] = 0;
    add(row, "{\"exchange_id\":\"%s\",\"instrument_id\":\"%s\",\"offset_flag\":\"%s\",\"direction\":\"%s\",", in->exchange, in->id,
        offset_name(t->offset), t->buy ? "ActionType_BUY" : "ActionType_SELL");
    add(row, "\"price\":\"%.4f\",\"volume\":\"%d\",\"trade_time\":\"%s\",\"close_profit\":\"%.2f\",\"commission\":\"%.2f\",", t->price,
        t->volume, t->time, t->close_profit, t->fee);
    add(row, "\"order_sys_id\":\"%s\",\"trade_id\":\"%s\"}", t->order, t->id);
}

/* Fills a whole order at the instrument's reference price. */
static void fill(account_t *a, order_t *o, int request)
{
    const instrument_t *in = &instruments[o->inst];
    trade_t *t = &a->trades[a->ntrades++];
    char row[ROW];
    memset(t, 0, sizeof(*t));
    snprintf(t->id, sizeof(t->id), "%d", ++serial);
    strcpy(t->order, o->sys_id);
    now("%Y-%m-%d %H:%M:%S", t->time, sizeof(t->time));
    t->inst = o->inst; t->buy = o->buy; t->offset = o->offset; t->volume = o->volume; t->price = in->price;
    t->fee = fee(in, o->offset, in->price, o->volume);
    a->commission += t->fee;
    if (o->offset == 0) {
        position_t *p = &a->pos[o->inst][o->buy ? 0 : 1];
        p->volume += o->volume;
        p->cost += in->price * in->multiple * o->volume;
        p->margin += in->price * in->multiple * o->volume * (o->buy ? in->long_margin : in->short_margin);
    } else {
        position_t *p = &a->pos[o->inst][o->buy ? 1 : 0];
        double share = (double)o->volume / p->volume, cost = p->cost * share;
        double value = in->price * in->multiple * o->volume;
        t->close_profit = o->buy ? cost - value : value - cost;
        a->close_profit += t->close_profit;
        p->cost -= cost;
        p->margin -= p->margin * share;
        p->volume -= o->volume;
    }
    o->traded = o->volume;
    strcpy(o->status, "OrderStatusType_ALL_TRADED");
    trade_row(t, row);
    reply(35, 0, "", row, request, 1);
    order_row(o, row);
    reply(34, 0, "", row, request, 1);
}

static int reject(account_t *a, order_t *o, int request, int code, const char *msg)
{
    char row[ROW];
    strcpy(o->status, "OrderStatusType_ALL_CANCELLED");
    strcpy(o->submit, "4");
    snprintf(o->msg, sizeof(o->msg), "%s", msg);
    a->norders++;
    reply(37, code, msg, "", request, 1);
    order_row(o, row);
    reply(34, 0, "", row, request, 1);
    return 0;
}

/* ---- connection ---- */

void CreateApi_C(const uint16_t *log_path, int write_log) { (void)log_path; (void)write_log; }
void SetReconnect_C(int need_reconnect) { (void)need_reconnect; }
void SetSoftwareLicense_C(const char *license) { (void)license; }
void SetHeartBeatInterval_C(int seconds) { (void)seconds; }
void RegisterFront_C(const char *address) { (void)address; }

void SubRspMethod(void *func, int type)
{
    enter();
    if (type == 1) on_connected = (connected_cb)func;
    else if (type == 2) on_disconnected = (disconnected_cb)func;
    else if (type == 3) on_rsp = (rsp_cb)func;
    leave(0);
}

void Init_C(void)
{
    connected_cb cb;
    enter();
    connected = 1;
    cb = on_connected;
    leave(0);
    if (cb) cb();
}

void Release_C(void)
{
    enter();
    connected = 0;
    on_connected = NULL; on_disconnected = NULL; on_rsp = NULL;
    leave(0);
}

/* ---- login ---- */

int Login_C(int request, const char *client_id, const char *pwd, const char *version, const char *pc, const char *host)
{
    char row[ROW] = "";
    (void)pwd; (void)version; (void)pc; (void)host;
    enter();
    if (!connected) return leave(-1);
    add(row, "{\"client_id\":\"%s\"}", client_id ? client_id : "");
    reply(3, 0, "", row, request, 1);
    return leave(0);
}

int LoginAccount_C(int request, const char *qs_id, const char *wt_id, const char *client_id, const char *investor_id,
                   const char *pwd, int interface_type, const char *collect_info, const char *client_info,
                   const char *account_type, int auto_confirm, int sync_position, const char *trade_ip,
                   const char *broker_id, const char *app_id, const char *authcode, const char *product_info)
{
    char row[ROW] = "", msg[128], day[16];
    account_t *a = NULL;
    int code = 0;
    (void)qs_id; (void)wt_id; (void)client_id; (void)collect_info; (void)client_info; (void)account_type;
    (void)auto_confirm; (void)sync_position; (void)trade_ip; (void)broker_id; (void)app_id; (void)authcode; (void)product_info;
    enter();
    if (!connected) return leave(-1);
    for (int i = 0; i < naccounts; i++)
        if (strcmp(accounts[i].id, investor_id) == 0) a = &accounts[i];
    if (!a && naccounts < MAX_ACCOUNTS && investor_id && *investor_id) {
        a = &accounts[naccounts++];
        memset(a, 0, sizeof(*a));
        a->key = 1000 + naccounts;
        snprintf(a->id, sizeof(a->id), "%s", investor_id);
        snprintf(a->pwd, sizeof(a->pwd), "%s", pwd ? pwd : "");
        snprintf(a->bank_account, sizeof(a->bank_account), "6200%s", investor_id);
        a->bank_balance = SIM_BANK_BALANCE;
    }
    if (!a) code = 3;
    else if (strcmp(a->pwd, pwd ? pwd : "") != 0) code = 131;
    else a->interface_type = interface_type;
    now("%Y%m%d", day, sizeof(day));
    add(row, "{\"login\":{\"code\":\"%d\",\"message\":\"%s\",\"investor_key\":\"%llu\",\"trading_day\":\"%s\"}}", code,
        b64(code == 0 ? "登录成功" : code == 131 ? "密码错误" : "不合法的登录", msg),
        code == 0 ? (unsigned long long)a->key : 0ULL, day);
    reply(4, 0, "", row, request, 1);
    return leave(0);
}

/* ---- queries ---- */

int QueryAsset_C(int request, uint64_t key)
{
    char row[ROW] = "";
    account_t *a;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    add(row, "{\"available\":\"%.2f\",\"withdraw_quota\":\"%.2f\",\"close_profit\":\"%.2f\",", available(a), withdraw_quota(a), a->close_profit);
    add(row, "\"commission\":\"%.2f\",\"frozen_commission\":\"%.2f\",\"balance\":\"%.2f\",", a->commission, a->frozen_fee, balance(a));
    add(row, "\"position_profit\":\"%.2f\",\"curr_margin\":\"%.2f\",\"frozen_margin\":\"%.2f\",", position_profit(a), margin(a), a->frozen_margin);
    add(row, "\"deposit\":\"%.2f\",\"withdraw\":\"%.2f\",\"pre_balance\":\"0.00\"}", a->deposit, a->withdraw);
    reply(20, 0, "", row, request, 1);
    return leave(0);
}

int QueryOrders_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *start, const char *end)
{
    char row[ROW];
    account_t *a;
    (void)instrument; (void)exchange; (void)start; (void)end;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    if (a->norders == 0) reply(21, 9999, "", "", request, 1);
    for (int i = 0; i < a->norders; i++) {
        order_row(&a->orders[i], row);
        reply(21, 0, "", row, request, i == a->norders - 1);
    }
    return leave(0);
}

int QueryTrades_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *start, const char *end)
{
    char row[ROW];
    account_t *a;
    (void)instrument; (void)exchange; (void)start; (void)end;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    if (a->ntrades == 0) reply(22, 9999, "", "", request, 1);
    for (int i = 0; i < a->ntrades; i++) {
        trade_row(&a->trades[i], row);
        reply(22, 0, "", row, request, i == a->ntrades - 1);
    }
    return leave(0);
}

int QueryPosition_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *historical)
{
    char row[ROW];
    account_t *a;
    int rows = 0, sent = 0;
    (void)instrument; (void)exchange; (void)historical;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    for (int i = 0; i < INSTRUMENTS; i++) rows += (a->pos[i][0].volume > 0) + (a->pos[i][1].volume > 0);
    if (rows == 0) reply(23, 9999, "", "", request, 1);
    for (int i = 0; i < INSTRUMENTS; i++)
        for (int side = 0; side < 2; side++) {
            const position_t *p = &a->pos[i][side];
            const instrument_t *in = &instruments[i];
            double value = in->price * in->multiple * p->volume, cost = p->cost;
            if (p->volume <= 0) continue;
            /* Counters of the CTP kind (interface 5) report total costs, the others average prices. */
            if (a->interface_type != 5) cost /= (double)in->multiple * p->volume;
            row[0] = 0;
            add(row, "{\"exchange_id\":\"%s\",\"instrument_id\":\"%s\",\"posi_direction\":\"%s\",\"position\":\"%d\",", in->exchange, in->id,
                side == 0 ? "PosiDirectionType_Long" : "PosiDirectionType_Short", p->volume);
            add(row, "\"long_frozen\":\"%d\",\"short_frozen\":\"%d\",\"today_position\":\"%d\",\"use_margin\":\"%.2f\",", side == 1 ? p->frozen : 0,
                side == 0 ? p->frozen : 0, p->volume, p->margin);
            add(row, "\"position_profit\":\"%.2f\",\"open_cost\":\"%.4f\",\"position_cost\":\"%.4f\"}", side == 0 ? value - p->cost : p->cost - value,
                cost, cost);
            reply(23, 0, "", row, request, ++sent == rows);
        }
    return leave(0);
}

int QueryInstrument_C(int request, uint64_t key, const char *instrument, const char *exchange)
{
    char row[ROW], name[128];
    (void)key; (void)instrument; (void)exchange;
    enter();
    for (int i = 0; i < INSTRUMENTS; i++) {
        const instrument_t *in = &instruments[i];
        row[0] = 0;
        add(row, "{\"exchange_id\":\"%s\",\"instrument_id\":\"%s\",\"instrument_name\":\"%s\",", in->exchange, in->id, b64(in->name, name));
        add(row, "\"long_margin_ratio\":\"%g\",\"short_margin_ratio\":\"%g\",\"volume_multiple\":\"%d\",\"price_tick\":\"%g\",",
            in->long_margin, in->short_margin, in->multiple, in->tick);
        add(row, "\"create_date\":\"%s\",\"open_date\":\"%s\",\"expire_date\":\"%s\",\"start_deliv_date\":\"%s\",\"end_deliv_date\":\"%s\"}",
            in->create, in->open, in->expire, in->start_deliv, in->end_deliv);
        reply(27, 0, "", row, request, i == INSTRUMENTS - 1);
    }
    return leave(0);
}

int QueryCommissionRate_C(int request, uint64_t key, const char *instrument, const char *exchange)
{
    char row[ROW] = "";
    int i;
    (void)exchange;
    enter();
    if (!account_by_key(key)) return leave(-1);
    if ((i = instrument_index(instrument)) < 0) {
        reply(25, 9999, "", "", request, 1);
        return leave(0);
    }
    add(row, "{\"exchange_id\":\"%s\",\"instrument_id\":\"%s\",\"open_ratio_by_money\":\"%g\",\"open_ratio_by_volume\":\"%g\",",
        instruments[i].exchange, instruments[i].id, instruments[i].open_money, instruments[i].open_volume);
    add(row, "\"close_ratio_by_money\":\"%g\",\"close_ratio_by_volume\":\"%g\",\"close_today_ratio_by_money\":\"%g\",\"close_today_ratio_by_volume\":\"%g\"}",
        instruments[i].close_money, instruments[i].close_volume, instruments[i].close_today_money, instruments[i].close_today_volume);
    reply(25, 0, "", row, request, 1);
    return leave(0);
}

/* ---- orders ---- */

int InsertOrder_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *price_type,
                  const char *direction, const char *offset_flag, const char *hedge_flag, double price, int volume)
{
    char row[ROW];
    account_t *a;
    order_t *o;
    const instrument_t *in;
    int inst, side;
    (void)exchange; (void)price_type; (void)hedge_flag;
    enter();
    if (!(a = account_by_key(key)) || a->norders >= MAX_ROWS || a->ntrades >= MAX_ROWS) return leave(-1);
    o = &a->orders[a->norders];
    memset(o, 0, sizeof(*o));
    snprintf(o->sys_id, sizeof(o->sys_id), "%d", ++serial);
    now("%Y-%m-%d %H:%M:%S", o->time, sizeof(o->time));
    strcpy(o->submit, "3");
    o->buy = direction && strcmp(direction, "1") == 0;
    o->offset = offset_flag ? offset_flag[0] - '0' : 0;
    o->price = price;
    o->volume = volume;
    if ((inst = instrument_index(instrument)) < 0)
        return leave(reject(a, o, request, 16, "找不到合约"));
    o->inst = inst;
    in = &instruments[inst];
    if (volume <= 0 || price <= 0 || o->offset < 0 || o->offset > 4)
        return leave(reject(a, o, request, 15, "报单字段有误"));
    side = o->buy ? 1 : 0; /* the position a closing order reduces */
    if (o->offset == 0) {
        o->frozen_margin = price * in->multiple * volume * (o->buy ? in->long_margin : in->short_margin);
        o->frozen_fee = fee(in, 0, price, volume);
        if (o->frozen_margin + o->frozen_fee > available(a))
            return leave(reject(a, o, request, 31, "资金不足"));
    } else if (volume > a->pos[inst][side].volume - a->pos[inst][side].frozen) {
        return leave(reject(a, o, request, 30, "平仓量超过持仓量"));
    }
    a->norders++;
    strcpy(o->status, "OrderStatusType_PROCESSING");
    reply(37, 0, "", "", request, 1);
    order_row(o, row);
    reply(34, 0, "", row, request, 1);
    if (o->buy ? price >= in->price : price <= in->price) {
        fill(a, o, request);
    } else if (o->offset == 0) {
        a->frozen_margin += o->frozen_margin;
        a->frozen_fee += o->frozen_fee;
    } else {
        a->pos[inst][side].frozen += volume;
    }
    return leave(0);
}

int CancelOrder_C(int request, uint64_t key, const char *investor_id, const char *exchange, const char *order_sys_id, const char *instrument)
{
    char row[ROW];
    account_t *a;
    order_t *o = NULL;
    (void)investor_id; (void)exchange; (void)instrument;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    for (int i = 0; i < a->norders; i++)
        if (strcmp(a->orders[i].sys_id, order_sys_id ? order_sys_id : "") == 0) o = &a->orders[i];
    if (!o || strcmp(o->status, "OrderStatusType_PROCESSING") != 0) {
        reply(36, 26, "报单已全成交或已撤销，不能再撤", "", request, 1);
        return leave(0);
    }
    if (o->offset == 0) {
        a->frozen_margin -= o->frozen_margin;
        a->frozen_fee -= o->frozen_fee;
    } else {
        a->pos[o->inst][o->buy ? 1 : 0].frozen -= o->volume;
    }
    strcpy(o->status, "OrderStatusType_ALL_CANCELLED");
    strcpy(o->submit, "1");
    reply(38, 0, "", "", request, 1);
    order_row(o, row);
    reply(34, 0, "", row, request, 1);
    return leave(0);
}

/* ---- bank and futures transfers ---- */

static void bank_row(const account_t *a, char *row)
{
    char name[64];
    row[0] = 0;
    add(row, "{\"bank_id\":\"%s\",\"bank_account\":\"%s\",\"bank_name\":\"%s\"}", BANK_ID, a ? a->bank_account : "", b64(BANK_NAME, name));
}

int QueryContractBank_C(int request, uint64_t key)
{
    char row[ROW];
    (void)key;
    enter();
    bank_row(NULL, row);
    reply(28, 0, "", row, request, 1);
    return leave(0);
}

int QueryAccountregister_C(int request, uint64_t key)
{
    char row[ROW];
    account_t *a;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    bank_row(a, row);
    reply(29, 0, "", row, request, 1);
    return leave(0);
}

/* Checks shared by balance queries and transfers: 0 when bank and fund password are right. */
static int bank_check(const account_t *a, const char *bank_id, const char *password, const char **msg)
{
    if (!bank_id || strcmp(bank_id, BANK_ID) != 0) { *msg = "银行账户未签约"; return 60; }
    if (!password || strcmp(password, a->pwd) != 0) { *msg = "资金密码错误"; return 61; }
    return 0;
}

int QueryBankAccountMoney_C(int request, uint64_t key, const char *bank_id, int currency, const char *password, const char *bank_password)
{
    char row[ROW] = "";
    const char *msg = "";
    account_t *a;
    int code;
    (void)currency; (void)bank_password;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    if ((code = bank_check(a, bank_id, password, &msg)) != 0) {
        reply(31, code, msg, "", request, 1);
        return leave(0);
    }
    add(row, "{\"bank_fetch_amount\":\"%.2f\"}", a->bank_balance);
    reply(31, 0, "", row, request, 1);
    return leave(0);
}

static int transfer(int func, int request, uint64_t key, const char *bank_id, const char *password, double amount)
{
    char row[ROW] = "", msg64[128];
    const char *msg = "";
    account_t *a;
    transfer_t *t;
    int to_future = func == 32, code;
    enter();
    if (!(a = account_by_key(key)) || a->ntransfers >= MAX_ROWS) return leave(-1);
    if ((code = bank_check(a, bank_id, password, &msg)) == 0) {
        if (amount <= 0) { code = 62; msg = "转账金额有误"; }
        else if (to_future && amount > a->bank_balance) { code = 63; msg = "银行可用余额不足"; }
        else if (!to_future && amount > withdraw_quota(a)) { code = 64; msg = "可取资金不足"; }
    }
    if (code == 0) {
        a->bank_balance += to_future ? -amount : amount;
        if (to_future) a->deposit += amount; else a->withdraw += amount;
    }
    t = &a->transfers[a->ntransfers++];
    memset(t, 0, sizeof(*t));
    snprintf(t->serial, sizeof(t->serial), "%d", ++serial);
    now("%Y-%m-%d", t->day, sizeof(t->day));
    now("%H:%M:%S", t->time, sizeof(t->time));
    snprintf(t->msg, sizeof(t->msg), "%s", msg);
    t->to_future = to_future; t->error_id = code; t->amount = amount;
    add(row, "{\"error_id\":\"%d\",\"error_msg\":\"%s\"}", code, b64(msg, msg64));
    reply(func, 0, "", row, request, 1);
    return leave(0);
}

int FromBankToFuture_C(int request, uint64_t key, const char *bank_id, int currency, const char *password, const char *bank_password, double amount)
{
    (void)currency; (void)bank_password;
    return transfer(32, request, key, bank_id, password, amount);
}

int FromFutureToBank_C(int request, uint64_t key, const char *bank_id, int currency, const char *password, const char *bank_password, double amount)
{
    (void)currency; (void)bank_password;
    return transfer(33, request, key, bank_id, password, amount);
}

int QueryTransferSerial_C(int request, uint64_t key, const char *bank_id, int currency, const char *start, const char *end)
{
    char row[ROW], name[64];
    account_t *a;
    (void)currency; (void)start; (void)end;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    if (a->ntransfers == 0 || (bank_id && *bank_id && strcmp(bank_id, BANK_ID) != 0)) {
        reply(30, 9999, "", "", request, 1);
        return leave(0);
    }
    for (int i = 0; i < a->ntransfers; i++) {
        const transfer_t *t = &a->transfers[i];
        row[0] = 0;
        add(row, "{\"transfer_direction\":\"%s\",\"trading_day\":\"%s\",\"trade_time\":\"%s\",",
            t->to_future ? "TransDirection_BankToFuture" : "TransDirection_FutureToBank", t->day, t->time);
        add(row, "\"bank_id\":\"%s\",\"bank_name\":\"%s\",\"bank_account\":\"%s\",\"trade_amount\":\"%.2f\",", BANK_ID, b64(BANK_NAME, name),
            a->bank_account, t->amount);
        add(row, "\"plate_serial\":\"%s\",\"error_id\":\"%d\",\"error_msg\":\"%s\"}", t->serial, t->error_id, t->msg);
        reply(30, 0, "", row, request, i == a->ntransfers - 1);
    }
    return leave(0);
}

/* ---- settlement ---- */

int QuerySettlementInfo_C(int request, uint64_t key, const char *broker_id, const char *investor_id, const char *trading_day)
{
    char text[ROW] = "", content[ROW * 2], row[ROW * 2];
    account_t *a;
    (void)broker_id;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    add(text, "交易日: %s\n资金账号: %s\n入金: %.2f\n出金: %.2f\n平仓盈亏: %.2f\n手续费: %.2f\n客户权益: %.2f\n保证金占用: %.2f\n可用资金: %.2f\n",
        trading_day ? trading_day : "", investor_id ? investor_id : a->id, a->deposit, a->withdraw, a->close_profit, a->commission,
        balance(a), margin(a), available(a));
    for (int i = 0; i < INSTRUMENTS; i++)
        for (int side = 0; side < 2; side++)
            if (a->pos[i][side].volume > 0)
                add(text, "持仓: %s %s %d\n", instruments[i].id, side == 0 ? "买" : "卖", a->pos[i][side].volume);
    snprintf(row, sizeof(row), "{\"content\":\"%s\"}", b64(text, content));
    reply(40, 0, "", row, request, 1);
    return leave(0);
}

int QuerySettlementInfoConfirm_C(int request, uint64_t key, const char *broker_id, const char *investor_id)
{
    char row[ROW] = "";
    account_t *a;
    (void)broker_id; (void)investor_id;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    add(row, "{\"confirm_date\":\"%s\",\"confirm_time\":\"%s\"}", a->confirm_date, a->confirm_time);
    reply(41, 0, "", row, request, 1);
    return leave(0);
}

int ConfirmSettlementInfo_C(int request, uint64_t key, const char *broker_id, const char *investor_id)
{
    account_t *a;
    (void)broker_id; (void)investor_id;
    enter();
    if (!(a = account_by_key(key))) return leave(-1);
    now("%Y%m%d", a->confirm_date, sizeof(a->confirm_date));
    now("%H:%M:%S", a->confirm_time, sizeof(a->confirm_time));
    reply(39, 0, "", "", request, 1);
    return leave(0);
}
