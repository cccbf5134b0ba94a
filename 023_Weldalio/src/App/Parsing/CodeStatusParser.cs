/*
 * Turns a code-status reply into records. For a DataResponseV2 it creates one CodeStatusRecord,
 * tagged with the security the request was made for, and adds it to the reply list. It then reads
 * the body as newline-separated key=value lines. The key from StringTable.Text182() fills
 * TradeDate when its value parses as an integer, and every other pair lands in Extra.
 * CreateReplyData supplies the empty container that Parse fills.
 */
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Api.Quotes.OrdersLevel;
using App.Text;
using System;

namespace App.Parsing
{
    /// <summary>
    /// 代码状态c20解析器
    /// </summary>
    internal class CodeStatusParser : ICodeStatusParser
    {
        /// <summary>
        /// 创建数据
        /// </summary>
        /// <returns></returns>
        public ICodeStatusReplyData CreateReplyData()
        {
            return new CodeStatusReplyData();
        }

        public void Parse(IResponse response, ICodeStatusReplyData data)
        {
            // Bad responses and a null target are ignored, so nothing is added to the list.
            if (response.IsBad || data == null)
            {
                return;
            }

            if (response is DataResponseV2 dataResponseV2)
            {
                // The record is added before the body is checked, so an empty body still yields
                // one record holding only the security.
                var info = new CodeStatusRecord { Security = dataResponseV2.requestSecurity };
                data.CodeStatusList.Add(info);
                string content = dataResponseV2.AsString();
                if (!string.IsNullOrEmpty(content))
                {
                    var lines = content.Split('\n');
                    foreach (var line in lines)
                    {
                        var kv = line.Split('=');
                        // A line that does not split into exactly two parts is dropped, such as a
                        // blank line or "a=b=c".
                        if (kv.Length == 2)
                        {
                            if (kv[0] == StringTable.Text182())
                            {
                                // A value that is not an integer leaves TradeDate at its default.
                                if (int.TryParse(kv[1], out var result))
                                {
                                    info.TradeDate = result;
                                }
                            }
                            else
                            {
                                // If a key repeats, the later value overwrites the earlier one.
                                info.Extra[kv[0]] = kv[1];
                            }
                        }
                    }
                }
            }
        }
    }
}
