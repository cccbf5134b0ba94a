/*
 * Normalizes passwords to lowercase MD5 hex form unless they already look hashed. A password
 * counts as hashed when it starts with 32 or more hex digits. Saved passwords arrive
 * Base64-encoded and leave encoded the same way, while typed passwords are also left alone when
 * they equal the saved password in the user history record.
 */
using Weldalio.Core;

namespace Weldalio.Sdk.Extension;

public static class PwdExtension
{
    public static string ConvertSavePasswordToBase64Md5Encry(this string base64Pwd)
    {
        if (string.IsNullOrEmpty(base64Pwd))
            return string.Empty;

        // Throws FormatException when the input is not valid Base64.
        var buffer = Convert.FromBase64String(base64Pwd);
        var pwd    = System.Text.Encoding.ASCII.GetString(buffer);
        if (pwd.IsUserPwd())
        {
            var md5 = Battlefield.Core.Helpers.GetMD5String(pwd)
               .ToLower();
            return Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(md5));
        }

        return base64Pwd;
    }

    public static string ConvertInPutPasswordToMd5Encry(this string inPutPwd,
                                                        (string pwName, UserRecordHistory?) recordInfo)
    {
        if (string.IsNullOrEmpty(inPutPwd))
            return string.Empty;

        string pdw;
        if (inPutPwd.IsPwdNeedMD5Process(recordInfo))
            try
            {
                pdw = Battlefield.Core.Helpers.GetMD5String(inPutPwd)
                   .ToLower();
            }
            catch (Exception)
            {
                // If hashing throws, the raw input is returned unchanged.
                pdw = inPutPwd;
            }
        else
            return inPutPwd;

        return pdw;
    }

    public static bool IsPwdNeedMD5Process(this string password, (string pwName, UserRecordHistory?) recordInfo)
    {
        var userRecord = recordInfo.Item2?.FindUserhistoryRecord(recordInfo.Item1, null);
        if (userRecord is not null)
        {
            if (userRecord.SavedPassword.Equals(password))
                return false;

            return password.IsUserPwd();
        }

        return password.IsUserPwd();
    }

    public static bool IsUserPwd(this string password)
    {
        // Anchored only at the start, so "abc" is a user password, while 32 hex digits followed by
        // anything are not.
        var IsNo_MD5_Format = "^[0-9a-fA-F]{32,}"; // matched is pwdMD5 procced
        if (System.Text.RegularExpressions.Regex.IsMatch(password, IsNo_MD5_Format))
            return false;

        return true;
    }
}
