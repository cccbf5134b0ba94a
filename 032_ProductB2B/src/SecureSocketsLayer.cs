/*
 * Reads SSL settings once from TradeIniReader and turns them into login rules for verification
 * methods. SecureSocketsLayerConfig holds the raw strings and derives flags from them, each false
 * unless WT_HSSL_USER_PINCODE is exactly "1". SecureSocketsLayer wraps one config in a lazily
 * created shared instance. It applies those flags to lists of verification items and to single
 * verification types for an account. Because the values are read in the constructor, an instance
 * already created keeps the settings it read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Product.B2B;

public class SecureSocketsLayerConfig
{
    public SecureSocketsLayerConfig()
    {
        WtHsslUserPincode = TradeIniReader.Instanse.GetSetting("SYSTEM", "WT_HSSL_USER_PINCODE");
        DefSslPin = TradeIniReader.Instanse.GetSetting("SIGN_INFO", "DEF_SSL_PIN");
        GmMode = TradeIniReader.Instanse.GetSetting("SIGN_INFO", "GM_MODE");
        GmGrayTarget = TradeIniReader.Instanse.GetSetting("SIGN_INFO", "GM_GRAY_TARGET");
        DefaultChangeToSsl = TradeIniReader.Instanse.GetSetting("SIGN_INFO", "DEFAULT_CHANGE_TO_SSL");
    }

    public string WtHsslUserPincode { get; }

    public string DefSslPin { get; }
    public string GmMode { get; }
    public string GmGrayTarget { get; }
    public string DefaultChangeToSsl { get; }

    // 是否开启了国密
    public bool EnableSsl
    {
        get
        {
            if (string.IsNullOrEmpty(WtHsslUserPincode))
            {
                return false;
            }

            if (WtHsslUserPincode == "1")
            {
                return true;
            }

            return false;
        }
    }

    public bool ForceDiyPinCode
    {
        get
        {
            if (!EnableSsl)
            {
                return false;
            }

            if (string.IsNullOrEmpty(DefSslPin))
            {
                return false;
            }

            // A DEF_SSL_PIN of "0" forces a custom pin and "1" forces the default pin, so this
            // property and ForceDefaultPinCode are never true together.
            if (DefSslPin == "0")
            {
                return true;
            }

            return false;
        }
    }

    public bool ForceDefaultPinCode
    {
        get
        {
            if (!EnableSsl)
            {
                return false;
            }

            if (string.IsNullOrEmpty(DefSslPin))
            {
                return false;
            }

            if (DefSslPin == "1")
            {
                return true;
            }

            return false;
        }
    }

    public bool IsOnlySsl(string account)
    {
        if (!EnableSsl)
        {
            return false;
        }

        // GM_MODE values: "0" or any unknown value allows other methods, "1" forces SSL for every
        // account, and "2" forces it only for accounts matching a gray-target suffix.
        if (string.IsNullOrEmpty(GmMode))
        {
            return false;
        }

        if (GmMode == "0")
        {
            return false;
        }

        if (GmMode == "1")
        {
            // 1 强制使用国密登录
            return true;
        }

        if (GmMode == "2" && IsGrayTargetAccount(account))
        {
            return true;
        }

        return false;
    }

    private bool IsGrayTargetAccount(string account)
    {
        if (!EnableSsl)
        {
            return false;
        }

        if (string.IsNullOrEmpty(account))
        {
            return false;
        }

        foreach (var accountDigit in AccountDigits)
        {
            if (string.IsNullOrEmpty(accountDigit))
            {
                continue;
            }

            // Matching is by suffix: with GM_GRAY_TARGET "12,7", account "10012" matches "12" and
            // account "10017" matches "7".
            if (account.EndsWith(accountDigit))
            {
                return true;
            }
        }

        return false;
    }

    private List<string> _accountDigits;

    public List<string> AccountDigits
    {
        get
        {
            if (_accountDigits == null)
            {
                // An empty setting returns a fresh empty list without caching it; otherwise the
                // split result is cached for later reads.
                if (string.IsNullOrEmpty(GmGrayTarget))
                {
                    return new List<string>();
                }

                // Empty tokens from doubled or trailing commas are removed, so "12,,7," gives two
                // entries.
                _accountDigits = GmGrayTarget.Split(',').Where(it => !string.IsNullOrEmpty(it)).ToList();
            }

            return _accountDigits;
        }
    }

    public bool IsDefaultChangeToSsl
    {
        get
        {
            if (!EnableSsl)
            {
                return false;
            }

            if (string.IsNullOrEmpty(DefaultChangeToSsl))
            {
                return false;
            }

            if (DefaultChangeToSsl == "1")
            {
                return true;
            }

            return false;
        }
    }
}

public class SecureSocketsLayer
{
    private static object _sync = new object();
    private static SecureSocketsLayer _instanse;

    public static SecureSocketsLayer Instanse
    {
        get
        {
            // The second null test inside the lock stops two threads that both saw null from each
            // creating an instance.
            if (_instanse == null)
            {
                lock (_sync)
                {
                    if (_instanse == null)
                    {
                        _instanse = new SecureSocketsLayer();
                    }
                }
            }

            return _instanse;
        }
    }

    private SecureSocketsLayerConfig SslConfig { get; } = new SecureSocketsLayerConfig();

    public SecureSocketsLayer()
    {
    }

    public bool ForceDiyPinCode
    {
        get { return SslConfig.ForceDiyPinCode; }
    }

    public bool ForceDefaultPinCode
    {
        get { return SslConfig.ForceDefaultPinCode; }
    }

    public bool DefaultChangeToSsl
    {
        get { return SslConfig.IsDefaultChangeToSsl; }
    }

    /// <summary>
    /// 是否强制文件强制通过国密登录
    /// </summary>
    public List<VerifyListItem> ResetVerifyItems(List<VerifyListItem> verifyItems, string account)
    {
        if (verifyItems == null)
        {
            return new List<VerifyListItem>();
        }

        // ToList makes a new list, so the removals below leave the caller's list unchanged.
        List<VerifyListItem> result = verifyItems.ToList();

        var verifySslItem = result.FirstOrDefault(it => it.type == VerifyType.SSLEncryption);

        // When no item has the SSL type, the copied list is returned as it is.
        if (verifySslItem.type != VerifyType.SSLEncryption)
        {
            return result;
        }

        // With SSL disabled, the SSL item is removed from the choices.
        if (!SslConfig.EnableSsl)
        {
            result.Remove(verifySslItem);
            return result;
        }

        // When this account is forced to SSL, the SSL item becomes the only choice; otherwise
        // every item stays, including SSL.
        if (SslConfig.IsOnlySsl(account))
        {
            result.Clear();
            result.Add(verifySslItem);
        }

        return result;
    }

    /// <summary>
    /// 文件验证方式是否符合要求
    /// </summary>
    public bool IsLegalVerifyType(VerifyType type, string account)
    {
        // Rejects SSL when it is disabled, and rejects any other type when the account is forced
        // to SSL, matching the choices that ResetVerifyItems offers.
        if (type == VerifyType.SSLEncryption && !SslConfig.EnableSsl)
        {
            return false;
        }

        if (type != VerifyType.SSLEncryption && SslConfig.IsOnlySsl(account))
        {
            return false;
        }

        return true;
    }
}
