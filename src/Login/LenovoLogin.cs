/*
 * Signs in through the PC maker's native login SDK and exchanges the SDK token for an account on
 * the vendor server. Each public method initialises the SDK lazily with a JSON app-info string.
 * The token is kept in a field that the native login callback sets, the logout callback clears, or
 * a read of the SDK login status fills. Login shows the SDK window on the UI thread when no token
 * is held. LoginById only needs a token to exist and then fetches the account by id, including its
 * function list.
 */
using Newtonsoft.Json.Linq;
using TorlaVex.Account.LenovoChannel;
using LenovoSDK = TorlaVex.Account.LenovoChannel.LenovoSDK_x86;
using TorlaVex.Account.Model;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace TorlaVex.Account.Login
{
    class LenovoLogin : Interface.ILoginout
    {
        ServerCommunicateManager scm;

        public bool IsDebug { get; set; }

        public LenovoLogin(ServerCommunicateManager scm) {
            this.scm = scm;
            // The delegates are kept in fields so the garbage collector does not reclaim them
            // while native code still holds their pointers.
            LOGIN_CALLBACK = new LYSDK_LOGIN_CALLBACK(LoginCallback);
            LOGOUT_CALLBACK = new LYSDK_LOGOUT_CALLBACK(LogoutCallback);
        }
        LYSDK_LOGIN_CALLBACK LOGIN_CALLBACK;
        LYSDK_LOGOUT_CALLBACK LOGOUT_CALLBACK;
        /// <summary>
        /// Doubled braces are literal in string.Format, which gives
        /// {"mchId":"…","appid":"…","key":"…"}.
        /// </summary>
        static string appInfoFormat = @"{{""mchId"":""{0}"",""appid"":""{1}"",""key"":""{2}""}}";


        /// <summary>
        /// 初始化LID SDK
        /// </summary>
        internal bool Init()
        {            
            int result = LenovoSDK.LYSDK_LidInit(new StringBuilder(string.Format(appInfoFormat, ServerCommunicateManager.MchId, ServerCommunicateManager.AppId, ServerCommunicateManager.LenovoKey)), LOGIN_CALLBACK, LOGOUT_CALLBACK);
            // Only a zero return counts as initialised, and after a failure each later call tries
            // Init again.
            isInit = (result == 0);
            return isInit;
        }

        string lenovoToken;

        /// <summary>
        /// 联想token
        /// </summary>
        public string LenovoToken { get { return this.lenovoToken; } }

        string lenovoId;

        /// <summary>
        /// lenovoID
        /// </summary>
        public string LenovoId { get { return lenovoId; } }

        bool isInit;

        public void LoginCallback(StringBuilder c)
        {
            lenovoToken = c.ToString();

            // An empty token is replaced by the one reported in the SDK's login status, if there
            // is one.
            if (string.IsNullOrWhiteSpace(lenovoToken))
            {
                //登录界面直接关闭
                lenovoToken = TryGetToken();
            }
        }

        public void LogoutCallback(int error)
        {
            lenovoToken = null;
        }

        /// <summary>
        /// 弹出登录窗
        /// </summary>
        public AccountInfo Login()
        {
            if (!isInit) Init();
            if (isInit)
            {
                if (string.IsNullOrWhiteSpace(lenovoToken))
                    lenovoToken = TryGetToken();

                if (string.IsNullOrWhiteSpace(lenovoToken))
                {
                    IntPtr handle = IntPtr.Zero;

                    // Runs on the UI thread to get the main window's handle as the dialog's
                    // parent. A result is returned below only if the callback has set the token by
                    // the time this call returns.
                    Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                            LenovoSDK.LYSDK_LidLogin(handle);
                        }
                        );
                }

                if (!string.IsNullOrWhiteSpace(lenovoToken))
                    return GetAccountByToken(lenovoToken);
                else
                    return null;
            }
            else return null;
        }

        private AccountInfo GetAccountByToken(string lenovoToken)
        {
            var acc = scm.GetLenovoAccountByToken(lenovoToken);
            // LenovoID is read from the server manager even when no account comes back.
            lenovoId = scm.LenovoID;

            if (acc == null)
                return null;
            return new AccountInfo()
            {
                CacheTime = DateTime.Now,
                Id = acc.Id,
                IsVip = acc.IsVip,
                LoginType = AccountCategory.Lenovo,
                UserName = acc.Id,
                VipExpired = acc.Expired,
                Token = acc.Token
            };
        }

        private string TryGetToken()
        {
            StringBuilder sb = new StringBuilder(10240);

            LenovoSDK.LYSDK_LidGetLoginStatus(sb, sb.Capacity);

            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                // Expects {"loginInfo":{"loginstatus":…,"token":…}}, and parse or cast failures
                // are not caught here.
                JToken j = JObject.Parse(sb.ToString());

                JToken info = j["loginInfo"];

                bool isLogin = (bool)info["loginstatus"];
                if (isLogin)
                    return (string)info["token"];

            }
            return null;
        }

        public AccountInfo LoginById(string id)
        {
            if (!isInit) Init();
            if (isInit)
            {
                if (string.IsNullOrWhiteSpace(lenovoToken))
                    lenovoToken = TryGetToken();

                // The token only gates the call, and the account is then looked up by the given
                // id.
                if (string.IsNullOrWhiteSpace(lenovoToken)) return null;
            }
            else return null;

            var acc = scm.GetLenovoAccountById(id);

            if (acc == null)
                return null;

            AccountInfo a = new AccountInfo()
            {
                CacheTime = DateTime.Now,
                Id = acc.Id,
                IsVip = acc.IsVip,
                LoginType = AccountCategory.Lenovo,
                UserName = acc.Id,
                VipExpired = acc.Expired,
                Token = acc.Token
            };
            if (acc.Functions != null)
            {
                a.Functions = acc.Functions.Select(c => new Function()
                {
                    DateExpired = c.DateExpired,
                    FunctionId = c.FunctionId,
                    PurchaseType = c.PurchaseType,
                    TimeStart = c.TimeStart,
                    UseNumber = c.UseNumber
                }).ToArray();
            }
            return a;
        }

        /// <summary>
        /// 注销
        /// </summary>
        public void Logout()
        {
            if (!isInit) Init();

            // The SDK logout runs on the UI thread, and clearing the token is left to
            // LogoutCallback.
            Application.Current.Dispatcher.Invoke(() =>
                 LenovoSDK.LYSDK_LidLogout()
            );
        }

        public string GetDeviceId()
        {
            try
            {
                if (!isInit) Init();

                StringBuilder sb = new StringBuilder(10240);
                // Uses the same app-info string as Init. Any exception, such as a missing DLL,
                // yields an empty string.
                LenovoSDK.LYSDK_GetDeviceID(new StringBuilder(string.Format(appInfoFormat, ServerCommunicateManager.MchId, ServerCommunicateManager.AppId, ServerCommunicateManager.LenovoKey)), sb, sb.Capacity);

                return sb.ToString();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
    }
}
