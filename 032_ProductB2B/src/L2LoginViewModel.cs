/*
 * Bindable holder of the second-level login username, password and login type, each raising change
 * notifications through SetProperty. CopyFrom copies all three values from another instance and
 * ignores null. EnableLoginLevel2 is false only for type zero. Md5EncryPassword derives the hashed
 * password on each read from the current password and username.
 */
using Weldalio.Sdk.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;

namespace Product.B2B;

// 二级登录对象
public class L2LoginViewModel : NotifyPropertyChanged
{
    private string username = "";

    public string Username
    {
        get { return username; }
        set { SetProperty(ref username, value); }
    }

    private string password = "";

    public string Password
    {
        get { return password; }
        set { SetProperty(ref password, value); }
    }

    private L2LoginTypes l2type = 0;

    public L2LoginTypes L2LoginTypes
    {
        get { return l2type; }
        // 登录方式  0 - 不登录， 1 - 登录 L2 ， 4 - 登录期权 L2
        set { SetProperty(ref l2type, value); }
    }

    public void CopyFrom(L2LoginViewModel model)
    {
        if (model == null)
        {
            return;
        }

        // Assigning through the properties rather than the fields lets bindings see the copied
        // values.
        Username = model.Username;
        Password = model.Password;
        L2LoginTypes = model.L2LoginTypes;
    }

    /// <summary>
    /// 根据登陆类型来判断是否开启登录二级选项
    /// </summary>
    public bool EnableLoginLevel2
    {
        get
        {
            if (L2LoginTypes == 0)
            {
                return false;
            }

            return true;
        }
    }

    public string Md5EncryPassword
    {
        get
        {
            var md5Encry = Password.ConvertInPutPasswordToMd5Encry((Username, NewProtocol.UserRecordHistory));
            return md5Encry;
        }
    }
}
