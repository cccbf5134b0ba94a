/*
 * Defines the integer codes of a tagged packet format as public static int fields of CT2tag_def.
 * TAG_* values number the fields, and IDX_* values restart at 0 beneath a tag as positions. The
 * other groups (packet types, FUNCTION_*, RT_ERR_*, ENM_*, NODE_TYPE_*) name values and are each
 * declared right after a TAG_* field. Numbers repeat across groups: 2 is TAG_ARRAYLEN,
 * INTERNAL_REQUEST_PACKET, FUNCTION_PLUGIN_REGISTER and IDX_SVR_NAME, so a number only has meaning
 * together with the tag it was read from.
 */
using alnonex.t2sdk.impl;

namespace alnonex.t2sdk
{
    public class CT2tag_def
    {
        /// <summary>
        /// INTERNAL_TAG_BEGIN and INTERNAL_TAG_END bound a tag range from 100 to 199.
        /// TAG_INTERNAL_ROUTE equals the lower bound. TAG_NBR_FLAG through TAG_CONNECT_ID (101 to
        /// 106) and TAG_MCMSGCENTER_INFO, TAG_MCPERSIS_INFO and TAG_MC_CHILDFLAG (110 to 112) also
        /// lie between the two bounds.
        /// </summary>
        public static int INTERNAL_TAG_BEGIN = 100;

        public static int INTERNAL_TAG_END = 199;

        public static int TAG_RAWDATALEN = 1;

        public static int TAG_ARRAYLEN = 2;

        /// <summary>
        /// The four packet-type values declared after this tag run from 0 to 3, with request kinds
        /// on even numbers and answer kinds on odd ones.
        /// </summary>
        public static int TAG_PACKET_TYPE = 3;

        public static int REQUEST_PACKET = 0;

        public static int ANSWER_PACKET = 1;

        public static int INTERNAL_REQUEST_PACKET = 2;

        public static int INTERNAL_ANSWER_PACKET = 3;

        public static int TAG_SUB_SYSTEM_NO = 4;

        /// <summary>
        /// The FUNCTION_* codes below are not one dense run: they are 2 to 10, 20 to 22, 30 to 33,
        /// 40 to 44, then 59 and 60, so a loop over a numeric range would hit numbers with no name.
        /// </summary>
        public static int TAG_FUNCTION_ID = 5;

        public static int FUNCTION_PLUGIN_REGISTER = 2;

        public static int FUNCTION_NBR_CHANGED = 3;

        public static int FUNCTION_OSPF = 4;

        public static int FUNCTION_NBR_PAUSE = 5;

        public static int FUNCTION_PUBLISH = 6;

        public static int FUNCTION_SUBSCIBE = 7;

        public static int FUNCTION_PLUGIN_MANAGE = 8;

        public static int FUNCTION_SVR_STATUS = 9;

        public static int FUNCTION_SVR_RESET = 10;

        public static int FUNCTION_F2_REG = 20;
        public static int FUNCTION_F2_EXCHPWD = 21;
        public static int FUNCTION_F2_VALIDATE_CERT = 22;

        public static int FUNCTION_T2_DATAPWD = 30;
        public static int FUNCTION_T2_CHG_COMMPWD = 31;
        public static int FUNCTION_T2_REG = 32;
        public static int FUNCTION_T2_HEARTBEAT = 33;
        public static int FUNCTION_BULK_BEGIN = 40;
        public static int FUNCTION_BULK_DATA = 41;
        public static int FUNCTION_BULK_END = 42;
        public static int FUNCTION_BULK_CANCEL = 43;
        public static int FUNCTION_LINK_STATUS = 44;
        /// <summary>
        /// 59 and 60 are also the values of TAG_APP_RESERVED and TAG_MDB_RPC, so a function code
        /// and a tag number can be equal while meaning different things.
        /// </summary>
        public static int FUNCTION_RELIABLE_TRANS = 59;
        public static int FUNCTION_UFX_NOTIFY = 60;

        public static int TAG_BRANCH_NO = 6;

        public static int TAG_RETURN_CODE = 7;

        /// <summary>
        /// RT_ERR_NONE is 0, RT_ERR_PROCESS is -1 and RT_ERR_TRANSFER is 1. A nonzero check only
        /// says that something failed; the sign or the exact value is needed to tell which kind.
        /// </summary>
        public static int RT_ERR_NONE = 0;

        public static int RT_ERR_PROCESS = -1;
        public static int RT_ERR_TRANSFER = 1;

        public static int TAG_MESSAGE_BODY = 8;

        public static int TAG_ROUTE_INFO = 9;

        /// <summary>
        /// IDX_OSPF_NAME through IDX_MEMBER_NO, 0 to 5, follow the same order as the fields of
        /// CT2RouteInfo: ospfName, nbrName, svrName, pluginID, connectID, memberNO.
        /// </summary>
        public static int IDX_OSPF_NAME = 0;

        public static int IDX_NBR_NAME = 1;

        public static int IDX_SVR_NAME = 2;

        public static int IDX_PLUGIN_ID = 3;

        public static int IDX_CONNECT_ID = 4;

        public static int IDX_MEMBER_NO = 5;

        public static int TAG_SENDER_PATH = 10;

        public static int TAG_PACKET_ID = 11;

        public static int TAG_SENDERID = 12;

        public static int TAG_PRIORITY = 13;

        public static int TAG_TTL = 14;

        public static int TAG_LIVE_TIME = 15;

        public static int TAG_LOAD = 16;

        public static int TAG_F1_SENDER = 17;

        public static int TAG_SAFE_TYPE = 18;

        public static int ENM_ST_NONE = 0;

        public static int ENM_ST_PWD = 1;

        public static int ENM_ST_SSL = 2;

        public static int TAG_ERROR_NO = 19;

        public static int TAG_ERROR_INFO = 20;

        public static int TAG_PASSWORD = 21;

        public static int TAG_CERT = 22;

        public static int TAG_SERVICE_STATUS = 23;

        public static int ENM_CS_NONE = 0;

        public static int ENM_CS_OK = 1;

        public static int TAG_CLIENT_ID = 24;

        public static int TAG_EN_CLIENT_ID = 25;

        public static int TAG_DATA_PWD = 26;

        public static int TAG_CHANGE_PWD = 27;

        /// <summary>
        /// ENM_CP_YES is 0 and ENM_CP_NO is 1, the reverse of treating nonzero as yes, so compare
        /// this value with the constants rather than using it as a boolean.
        /// </summary>
        public static int ENM_CP_YES = 0;

        public static int ENM_CP_NO = 1;

        public static int TAG_OLD_COMM_PWD = 28;

        public static int TAG_COMM_PWD = 29;

        public static int TAG_IDENTITY_NAME = 30;

        public static int TAG_LICENSE_NO = 31;

        public static int TAG_LICENSE_DATA = 32;

        public static int IDX_MAX_SEND_PACKETS = 0;

        public static int IDX_MAX_SEND_BYTES = 1;

        public static int IDX_ROUTE_BY_NAME = 2;

        public static int IDX_BULK_SEND = 3;

        public static int TAG_BULK_COMMENT = 33;

        public static int TAG_TOTAL_LEN = 34;

        public static int TAG_PIECES_SIZE = 35;

        public static int TAG_RECE_SESSION_ID = 36;

        public static int TAG_PIECES_NUMBER = 37;

        public static int TAG_PIECES_DATA = 38;

        public static int TAG_MISS_PIECES = 39;

        public static int TAG_ROUTE_TYPE = 40;

        public static int TAG_ROUTE_VALUE = 41;

        public static int TAG_F1_ROUTE = 42;

        public static int TAG_COMPRESS_ID = 43;

        public static int TAG_INTERNAL_LICENSE_NO = 44;

        public static int TAG_T1_HEAD = 45;

        public static int TAG_SYSTEM_NO = 46;

        public static int TAG_F1_APPEND_FLAG = 47;

        public static int TAG_F1_RESERVED = 48;

        public static int TAG_F1_APPEND_LEN = 49;

        public static int TAG_SEQUECE_NO = 50;

        public static int TAG_MSG_CENTER_RESERVED = 51;

        public static int TAG_TIMESTAMP = 52;

        public static int TAG_ISSUE_TYPE = 53;

        public static int TAG_KEY_INFO = 54;

        public static int TAG_FILE_HEAD = 55;

        public static int TAG_F1_APPEND_DATA = 56;

        public static int TAG_UNCOMPRESS_MSGBODY = 57;

        /// <summary>
        /// ENM_COMPRESS is 0 and ENM_UNCOMPRESS is 1, and both are declared after
        /// TAG_UNCOMPRESS_MSGBODY; the zero value is the one named COMPRESS.
        /// </summary>
        public static int ENM_COMPRESS = 0;

        public static int ENM_UNCOMPRESS = 1;

        public static int TAG_RELIABLE_BODY = 58;

        public static int TAG_APP_RESERVED = 59;

        public static int TAG_MDB_RPC = 60;

        /// <summary>
        /// The seven IDX_MDB_RPC_* positions run from 0 to 6, with the four arguments at 3 to 6.
        /// </summary>
        public static int IDX_MDB_RPC_REQUESTID = 0;

        public static int IDX_MDB_RPC_PROCEDURE = 1;

        public static int IDX_MDB_RPC_RETCODE = 2;

        public static int IDX_MDB_RPC_ARG1 = 3;

        public static int IDX_MDB_RPC_ARG2 = 4;

        public static int IDX_MDB_RPC_ARG3 = 5;

        public static int IDX_MDB_RPC_ARG4 = 6;

        public static int TAG_MULT_PROC = 61;

        public static int IDX_DEST_SUBPROC_ID = 0;

        public static int IDX_PROC_PACKET_ID = 1;

        public static int IDX_SOUR_SUBPROC_ID = 2;

        public static int IDX_SEND_MODE = 3;

        public static int IDX_DEST_SERVER_ID = 4;

        public static int TAG_IDENTITY_TYPE = 62;

        public static int TAG_ASYN_REGISTER_ID = 63;

        public static int TAG_JAVA_SENDID = 64;

        public static int TAG_FIX_INFO = 65;

        public static int IDX_FIX_SENDID = 0;

        public static int IDX_FIX_DEST_NAME = 1;

        public static int IDX_FIX_MODE = 2;

        public static int IDX_FIX_ARG2 = 3;

        public static int TAG_BYPASS_ORGREQ = 66;

        public static int TAG_BRIDGE_ORGREQ = 67;

        public static int TAG_BRIDGE_SEND = 68;

        public static int TAG_MOBILE_RESERVED = 69;

        public static int TAG_MOBILE_NV = 70;

        public static int TAG_COMP_ID = 71;

        public static int TAG_MULTI_CONVERSATION = 72;

        public static int IDX_CONVER_FLAG = 0;

        public static int IDX_CONVER_NO = 1;

        public static int IDX_CONVER_APP_FLAG = 2;

        public static int IDX_CONVER_SEQ_NO = 3;

        public static int IDX_CONVER_ACK_NO = 4;

        public static int TAG_JRES_SENDER_INFO = 73;

        public static int IDX_JRES_NODE_NAME = 0;

        public static int IDX_JRES_NODE_NO = 1;

        public static int IDX_JRES_CONNECT_ID = 2;

        public static int IDX_JRES_PLUGIN_NAME = 3;

        public static int IDX_JRES_MEMBER_NO = 4;

        public static int TAG_JRES_ROUTE_INFO = 74;

        public static int TAG_JRES_SERVICE_ID = 75;

        public static int TAG_JRES_PASSED_NODES = 76;

        public static int TAG_NODE_TYPE = 77;

        /// <summary>
        /// NODE_TYPE_JRES and NODE_TYPE_CRES are 1 and 2; 0 is not one of the declared node types.
        /// </summary>
        public static int NODE_TYPE_JRES = 1;

        public static int NODE_TYPE_CRES = 2;

        public static int TAG_SYSTEM_INFO = 80;

        public static int IDX_SDK_VER = 0;

        public static int IDX_SDK_CHECKSUM = 1;

        public static int IDX_SDK_IP_MAC = 2;

        public static int IDX_SDK_HEARTBEAT = 3;

        /// <summary>
        /// SDK_DEADLINE has no IDX_ prefix but takes position 4 in the run of nine positions, 0 to
        /// 8, declared after TAG_SYSTEM_INFO.
        /// </summary>
        public static int SDK_DEADLINE = 4;

        public static int IDX_UFX_TIME = 5;

        public static int IDX_COMM_INDEX = 6;

        public static int IDX_COMM_CHANNELID = 7;

        public static int IDX_COMM_CONNECTID = 8;

        public static int TAG_CLIENTFIX_PWD = 81;

        public static int TAG_CLIENTDYN_PWD = 82;

        public static int TAG_COMMPRI_PWD = 83;

        public static int TAG_COMMPUB_PWD = 84;

        public static int TAG_SYN_FLAG = 85;

        public static int TAG_COMMPRESS_RATE = 86;

        public static int TAG_MC_TOPICNO = 87;

        public static int TAG_MC_TOPICNAME = 88;

        public static int TAG_MCSESSION_CONNECT = 89;

        public static int TAG_MCSESSION_INFO = 90;

        public static int IDX_SELF_CONNECTNO = 0;

        public static int IDX_OPPOSITE_CONNECTNO = 1;

        public static int IDX_SEND_SEQUENO = 2;

        public static int IDX_NEXTRECV_SEQUENO = 3;

        /// <summary>
        /// IDX_SUBCRIBE_INDEX is 4 here, while IDX_MCSUBCRIBE_INDEX after TAG_MCSUBCRIBE_INFO is 0.
        /// The two similar names sit under different tags and are not interchangeable.
        /// </summary>
        public static int IDX_SUBCRIBE_INDEX = 4;

        public static int IDX_HEART_TIME = 5;

        public static int TAG_MCSUBCRIBE_INFO = 91;

        public static int IDX_MCSUBCRIBE_INDEX = 0;

        public static int IDX_SENDINTERVAL = 1;

        public static int IDX_RETURNFILEDS = 2;

        public static int IDX_REPLACE = 3;

        public static int IDX_REBULID = 4;

        public static int IDX_BORN_SUBSCRIBE = 5;

        public static int TAG_MCADDITION_DATA = 92;

        public static int TAG_MCNOTIFY_STATUS = 93;

        public static int TAG_MCFILTER_INFO = 94;

        /// <summary>
        /// The filter positions are named from 1 but numbered from 0: IDX_FILTERINDEX_1 is 0 and
        /// IDX_FILTERINDEX_6 is 5, so filter n sits at position n - 1.
        /// </summary>
        public static int IDX_FILTERINDEX_1 = 0;

        public static int IDX_FILTERINDEX_2 = 1;

        public static int IDX_FILTERINDEX_3 = 2;

        public static int IDX_FILTERINDEX_4 = 3;

        public static int IDX_FILTERINDEX_5 = 4;

        public static int IDX_FILTERINDEX_6 = 5;

        public static int TAG_MCAPPLICATION_NAME = 95;

        public static int TAG_MCMSG_ID = 96;

        public static int TAG_MCTOKEN_ID = 97;

        public static int TAG_MCCOMPATIBLE_FLAG = 98;

        public static int TAG_MCRESET_MSGNO = 99;

        public static int TAG_MCMSGCENTER_INFO = 110;

        public static int IDX_MSGCENTER_FUNCID = 0;

        public static int IDX_MSGCENTER_PACKTYPE = 1;

        public static int IDX_MSGCENTER_PACKID = 2;

        public static int IDX_MSGCENTER_SENDERPATH = 3;

        public static int IDX_MSGCENTER_LOGINCNT = 4;

        public static int TAG_MCPERSIS_INFO = 111;

        public static int IDX_PERSIS_INTERNELNO = 0;

        public static int IDX_PERSIS_MSGLIFE = 1;

        public static int IDX_MSG_TIME = 2;

        public static int IDX_PUBLISHER_NO = 3;

        public static int IDX_MSG_OPPOTIME = 4;

        public static int TAG_MC_CHILDFLAG = 112;

        public static int TAG_INTERNAL_ROUTE = 100;

        public static int IDX_IR_IPC_CHANNEL = 0;

        /// <summary>
        /// IDX_IR_SVR_NAME through IDX_IR_MEMBER_NO are 1 to 4, one less than IDX_SVR_NAME through
        /// IDX_MEMBER_NO (2 to 5), and IDX_IR_IPC_CHANNEL takes 0. For example, a connect id is at
        /// position 3 under this tag and at 4 under TAG_ROUTE_INFO.
        /// </summary>
        public static int IDX_IR_SVR_NAME = 1;

        public static int IDX_IR_PLUGIN_ID = 2;

        public static int IDX_IR_CONNECT_ID = 3;

        public static int IDX_IR_MEMBER_NO = 4;

        public static int TAG_NBR_FLAG = 101;

        public static int ENM_NF_UP = 0;

        public static int ENM_NF_DOWN = 1;

        public static int ENM_NF_UNKNOWN = 2;

        public static int TAG_NBR_PROXY = 102;

        /// <summary>
        /// As with ENM_CP_YES, yes is 0 and no is 1.
        /// </summary>
        public static int ENM_NP_YES = 0;

        public static int ENM_NP_NO = 1;

        public static int TAG_CHANGE_FLAG = 103;

        public static int ENM_CF_CONNECT = 0;

        public static int ENM_CF_DISCONNECT = 1;

        public static int TAG_FROM = 104;

        /// <summary>
        /// Here down is 0 and up is 1, the opposite of ENM_NF_UP (0) and ENM_NF_DOWN (1), so the
        /// two up/down sets must not be mixed.
        /// </summary>
        public static int ENM_FROM_DOWN = 0;

        public static int ENM_FROM_UP = 1;

        /// <summary>
        /// TAG_CONNECT_ID, at 106, also lies in the 100 to 199 internal range. It shares its name
        /// with IDX_CONNECT_ID (4) and IDX_IR_CONNECT_ID (3), but those two are positions, not
        /// tags.
        /// </summary>
        public static int TAG_CONNECT_ID = 106;
    }
}
