/*
 * Filters self group change pushes for this client. A notice passes only when its product type
 * matches the channel's init info and its version is not blank; version-update notices then pass
 * at once, while others must also belong to the current user. The user name is cached in
 * InitInfo.UName and fetched through the channel's principal call when it is still null.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;


namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.SelfBlockStrategy)]
    public class SelfBlockParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                return ParseData(jsonElement.GetProperty("data").ToString(), out result);
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
                return false;
            }
        }

        public override bool ParseData(string dataStr, out IParseData result)
        {
            result = null;
            try
            {
                var data = JsonSerializer.Deserialize<SelfBlock>(dataStr);
                var model = PersonalizedPushChannel.Instance.InitInfo;

                // Ordinal string comparison; a null Data object makes this throw, and the catch
                // reports false.
                if (data.ProType != model.ProType || string.IsNullOrWhiteSpace(data.Data.Version))
                    return false;

                // Version-update notices skip the user check and so never trigger the principal
                // lookup.
                if (data.DataType == (int)UpdateType.VersionUpdate)
                {
                    result = data;
                    return true;
                }

                // Only runs while UName is null; once a user id is stored, later notices reuse it.
                if (model.UName is null)
                {
                    // Concatenating string.Empty turns a null call result into empty text, which
                    // Deserialize rejects with JsonException rather than ArgumentNullException.
                    var principalInfo = PersonalizedPushChannel.Instance.CallStrategy(CallStrategyEnmu.GetPrincipalInfo, new { }) + string.Empty;
                    var principal = JsonSerializer.Deserialize<PrincipalData>(principalInfo);
                    model.UName = principal.UserID;
                }

                // Notices for any other user are dropped.
                if (!Equals(model.UName, data.Usrid)) return false;

                result = data;

                return true;
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
                return false;
            }
        }

        public override bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor)
        {
            return ParseDataAndPublish<SelfBlock>(jsonElement, aggragetor);
        }
    }
}
