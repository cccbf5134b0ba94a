/*
 * Wraps a raw trade response: the constructor deserialises its JSON into a typed reply, then marks
 * the item bad when the reply's retcode parses to a non-zero number; subclasses bind the reply
 * type and read Data afterwards.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Product.B2B;

public class IntradeResponseItem<T> where T : IntradeReplyMsgData
{
    public virtual bool IsReplyMsgBad { get; set; }

    public virtual bool IsBad
    {
        get
        {
            if (Response == null || Response.IsBad || IsReplyMsgBad)
            {
                return true;
            }
            return false;
        }
    }

    public IntradeResponse Response { get; }

    /// <summary>
    /// 数据
    /// </summary>
    public T Data { get; set; }

    public IntradeResponseItem(IntradeResponse rsp)
    {
        Response = rsp;
        // LoadResponse runs before the retcode check, so IsReplyMsgBad is still false there and
        // only the response itself can skip parsing.
        LoadResponse();
        // 如果retcode是0，代表正常返回，为空说明反序列化出现问题
        if (int.TryParse(Data?.RetCode, out int retcode))
        {
            // A missing or non-numeric retcode leaves the item good, with Data possibly null.
            if (retcode != 0)
            {
                IsReplyMsgBad = true;
            }
        }
    }

    protected void LoadResponse()
    {
        if (IsBad)
        {
            return;
        }
        string json = Response.JsonData;
        try
        {
            Data = JsonParser.Instanse.DeserializeToStr<IntradeGenericReply<T>>(json).ReplyData;
        }
        catch (System.Exception ex)
        {
            // A parse failure is logged and leaves Data null while IsBad stays false.
            Data = null;
            Logger.Error("LoadResponse Error " + ex.ToString(), true);
        }
    }
}

public class TradeModeItem : IntradeResponseItem<IntradeReplyMsgData>
{
    public TradeModeItem(IntradeResponse rsp) : base(rsp)
    {
    }
}

public class NewEpisodesItem : IntradeResponseItem<NewEpisodesOnlyReplyData>
{
    public NewEpisodesItem(IntradeResponse rsp) : base(rsp)
    {
    }
}

public class AccountResourceItem : IntradeResponseItem<AccountResourceReplyData>
{
    public AccountResourceItem(IntradeResponse rsp) : base(rsp)
    {
    }
}
