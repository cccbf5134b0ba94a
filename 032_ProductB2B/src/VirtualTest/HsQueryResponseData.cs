/*
 * Turns a JSON reply string into code, msg and one optional field taken from its data object. The
 * constructor never throws: any parse or lookup failure leaves a fixed error code and message.
 * isSuccess is true only when code is the string "0".
 */
using System.Text.Json;

namespace Product.B2B.VirtualTest
{
    /// <summary>
    /// 接口调用的回复
    /// </summary>
    public class HSQueryResponseData
    {

        public string code { get; private set; }
        public string msg { get; private set; }
        public string data { get; private set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">javascript传过来的message</param>
        /// <param name="data_key">要取的data里的字段</param>
        public HSQueryResponseData(string message, string data_key = null)
        {

            try
            {
                using var document = JsonDocument.Parse(message);

                JsonElement root = document.RootElement;
                code = root.GetProperty("code").ToString();
                msg = root.GetProperty("msg").ToString();
                // data is set only when data_key is given and both data and data.data_key exist;
                // otherwise it stays null. For example, {"code":0,"msg":"ok","data":{"id":5}} with
                // key "id" gives code "0" and data "5". A data value that is not an object throws
                // here and ends in the catch.
                if ((!string.IsNullOrEmpty(data_key)) && root.TryGetProperty("data", out var subData) && subData.TryGetProperty(data_key, out var data_temp))
                {
                    data = data_temp.ToString();
                }
            }
            catch
            {
                // The catch is also reached when code or msg is missing, because GetProperty
                // throws for an absent name. Any value already set is overwritten.
                code = "-100";
                msg = "回复消息解析失败";
            }
        }

        /// <summary>
        /// 接口调用是否成功
        /// </summary>
        public bool isSuccess { get { return code == "0"; } }

    }
}
