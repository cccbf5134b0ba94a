/*
 * Reads a JSON reply into its code, message and, when a key is given, one value from its data
 * object. If parsing fails or the code or msg property is missing, code becomes -100 with a fixed
 * error message.
 */
namespace Product.B2B.MelleTor
{
    public class HSQueryResponseData
    {
        public string code { get; private set; }
        public string msg { get; private set; }
        public string data { get; private set; }
        public HSQueryResponseData(string message, string data_key = null)
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(message);
                var root = doc.RootElement;
                code = root.GetProperty("code").ToString();
                msg = root.GetProperty("msg").ToString();
                // data stays null unless data_key is set and data holds that key. For example,
                // data_key "token" with {"data":{"token":"x"}} gives "x".
                if(!string.IsNullOrEmpty(data_key)
                    && root.TryGetProperty("data", out var node) 
                    && node.TryGetProperty(data_key, out var key_node))
                {
                    data = key_node.ToString();
                }
            }
            catch {
                code = "-100";
                msg = "回复消息解析失败";
            }
        }

        /// <summary>
        /// ToString gives "0" for both 0 and "0", so either counts as success.
        /// </summary>
        public bool isSuccess
        {
            get => code == "0";
        }
    }
}
