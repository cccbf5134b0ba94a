/*
 * Stand-in for ConditionCppWrap.dll, the native bridge to the simulation counter: it refuses the software licence.
 *
 * The trade core (116_FlightTradeCoreSimulation, SimTradeAdapter2 via SimTradeImport) hands it a
 * software licence with SetSoftwareLicense_C. The front connects, and the connection
 * authentication (Login_C) then refuses the licence that was kept, whatever it is, with the
 * authentication error code 5004 and its message through the response callback (function 3), so
 * no session opens. Requests that need a session return -1, as a lost connection does.
 * Built by stubs/NativeStub.targets as libConditionCppWrap.so, which Mono
 * loads for "ConditionCppWrap.dll".
 */
#include <stdint.h>
#include <stdio.h>

#define AUTH_REFUSED 5004
#define NO_SESSION -1

typedef void (*connected_cb)(void);
typedef void (*rsp_cb)(int, int, const char *, const char *, int, int);

static connected_cb on_connected;
static rsp_cb on_rsp;
static int connected;
static char license[256];

/* ---- connection ---- */

void CreateApi_C(const uint16_t *log_path, int write_log) { (void)log_path; (void)write_log; }
void SetHeartBeatInterval_C(int seconds) { (void)seconds; }
void RegisterFront_C(const char *address) { (void)address; }

/* Keeps the licence that the connection authentication checks. */
void SetSoftwareLicense_C(const char *key) { snprintf(license, sizeof(license), "%s", key ? key : ""); }

/* Keeps the connected (1) and response (3) callbacks; no disconnect is ever reported. */
void SubRspMethod(void *func, int type)
{
    if (type == 1) on_connected = (connected_cb)func;
    else if (type == 3) on_rsp = (rsp_cb)func;
}

void Init_C(void)
{
    connected = 1;
    if (on_connected) on_connected();
}

void Release_C(void)
{
    connected = 0;
    on_connected = NULL; on_rsp = NULL;
}

/* ---- login ---- */

/* Connection authentication: the kept licence is refused, so the request fails with 5004. */
int Login_C(int request, const char *client_id, const char *pwd, const char *version, const char *pc, const char *host)
{
    if (!connected) return NO_SESSION;
    if (on_rsp) on_rsp(3, AUTH_REFUSED, license[0] ? "软件许可未通过认证" : "未设置软件许可", "", request, 1);
    return 0;
}

/* ---- requests that need the session the refused licence never opens ---- */

int LoginAccount_C(int request, const char *qs_id, const char *wt_id, const char *client_id, const char *investor_id,
                   const char *pwd, int interface_type, const char *collect_info, const char *client_info,
                   const char *account_type, int auto_confirm, int sync_position, const char *trade_ip,
                   const char *broker_id, const char *app_id, const char *authcode, const char *product_info) { return NO_SESSION; }
int QueryAsset_C(int request, uint64_t key) { return NO_SESSION; }
int QueryOrders_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *start, const char *end) { return NO_SESSION; }
int QueryTrades_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *start, const char *end) { return NO_SESSION; }
int QueryPosition_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *historical) { return NO_SESSION; }
int QueryInstrument_C(int request, uint64_t key, const char *instrument, const char *exchange) { return NO_SESSION; }
int QueryCommissionRate_C(int request, uint64_t key, const char *instrument, const char *exchange) { return NO_SESSION; }
int InsertOrder_C(int request, uint64_t key, const char *instrument, const char *exchange, const char *price_type,
                  const char *direction, const char *offset_flag, const char *hedge_flag, double price, int volume) { return NO_SESSION; }
int CancelOrder_C(int request, uint64_t key, const char *investor_id, const char *exchange, const char *order_sys_id,
                  const char *instrument) { return NO_SESSION; }
int QueryContractBank_C(int request, uint64_t key) { return NO_SESSION; }
int QueryAccountregister_C(int request, uint64_t key) { return NO_SESSION; }
int QueryBankAccountMoney_C(int request, uint64_t key, const char *bank_id, int currency, const char *password,
                            const char *bank_password) { return NO_SESSION; }
int FromBankToFuture_C(int request, uint64_t key, const char *bank_id, int currency, const char *password,
                       const char *bank_password, double amount) { return NO_SESSION; }
int FromFutureToBank_C(int request, uint64_t key, const char *bank_id, int currency, const char *password,
                       const char *bank_password, double amount) { return NO_SESSION; }
int QueryTransferSerial_C(int request, uint64_t key, const char *bank_id, int currency, const char *start, const char *end) { return NO_SESSION; }
int QuerySettlementInfo_C(int request, uint64_t key, const char *broker_id, const char *investor_id, const char *trading_day) { return NO_SESSION; }
int QuerySettlementInfoConfirm_C(int request, uint64_t key, const char *broker_id, const char *investor_id) { return NO_SESSION; }
int ConfirmSettlementInfo_C(int request, uint64_t key, const char *broker_id, const char *investor_id) { return NO_SESSION; }
