/*
 * Builds the web login address for the payment provider's authorisation page. Once the embedded
 * browser reaches the redirect host with a userId query argument, it looks that user up on the
 * vendor server and maps the result to an AccountInfo. A caller checks each navigation with
 * NavigationURLIsMatch before passing the address to GetAccountByRedirectUrl. GetAccountById does
 * the same lookup for a stored id and also copies the token.
 */
using System;
using System.Linq;
using System.Text;

using TorlaVex.Account.Model;
using TorlaVex.Account.StaticConfig;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;

namespace TorlaVex.Account.Login
{
    class AlipayLogin : TorlavexLogin
    {
        /// <summary>
        /// Sent, percent-encoded, as the redirect argument of the login address.
        /// </summary>
        public const string ALILogin_WebURL_Arg_Redirect = "https://pay.payments.example/appPay/api/authorize/callback/alipay";
        string appId;
        ServerCommunicateManager scm;
        string RedirectHost = "pay.payments.example";

        public AlipayLogin(string appId, ServerCommunicateManager scm) {
            this.scm = scm;
            this.appId = appId;
        }

        public override string Login_WebURL
        {
            get
            {
                // Fills the configured login template with the app id and the encoded redirect
                // address.
                return String.Format(StaticConfig.StaticConfig.ALILogin_WebURL, this.appId, UrlEncode(ALILogin_WebURL_Arg_Redirect));
            }
        }

        /// <summary>
        /// Encodes every UTF-8 byte, letters included, as % followed by lowercase hex, so "ab"
        /// becomes "%61%62".
        /// </summary>
        private string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] byStr = System.Text.Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byStr.Length; i++)
            {
                sb.Append(@"%" + Convert.ToString(byStr[i], 16));
            }
            return sb.ToString();
        }

        public override AccountInfo GetAccountByRedirectUrl(string url)
        {
            string userId = Get3rdUserPrimaryKeyValueByName(new Uri(url), "userId");
            
            var acc = scm.GetTorlavexAccountById(userId, AccountCategory.TorlaVex);
            if (acc == null) return null;
            // Unlike GetAccountById, this copies no Token. The server's LoginId becomes Id and its
            // Id becomes UserName.
            return new AccountInfo()
            {
                CacheTime = DateTime.Now,
                Id = acc.LoginId,
                IsVip = acc.IsVip,
                LoginType = AccountCategory.TorlaVex,
                UserName = acc.Id,
                VipExpired = acc.Expired
            };
        }

        public override AccountInfo GetAccountById(string userId)
        {
            var acc = scm.GetTorlavexAccountById(userId, AccountCategory.TorlaVex);
            if (acc == null) return null;
            return new AccountInfo()
            {
                CacheTime = DateTime.Now,
                Id = acc.LoginId,
                IsVip = acc.IsVip,
                LoginType = AccountCategory.TorlaVex,
                UserName = acc.Id,
                VipExpired = acc.Expired,
                Token = acc.Token
            };
        }

        public override bool NavigationURLIsMatch(Uri url)
        {
            if (url.Host.Equals(RedirectHost))
            {
                // Query starts with "?", so "?userId=7&x=1" splits into "" and "userId=7&x=1", and
                // the second part holds the arguments.
                var parts = url.Query.Split('?');
                if (parts.Length < 2) return false;
                var args = parts[1].Split('&');
                foreach (var arg in args)
                {
                    string[] nameValue = arg.Split('=');
                    // Only an exact, case-sensitive userId name with a single = matches here,
                    // while the value reader below ignores case.
                    if (nameValue.Count() == 2)
                        if (nameValue[0] == "userId")
                            return true;
                }
            }
            return false;
        }

        protected string Get3rdUserPrimaryKeyValueByName(Uri URL, string PrimaryKeyName)
        {
            // Takes the first pair whose name matches, ignoring case, and that has exactly one =.
            // The value is not URL-decoded, so "?a=1&UserId=42" yields "42".
            string pair = URL.Query.Replace("?", "").Split('&').FirstOrDefault(
                 v => {

                     if (!string.IsNullOrWhiteSpace(v))
                     {
                         string[] arg = v.Split('=');
                         if (arg.Length == 2 && arg[0].Equals(PrimaryKeyName, StringComparison.OrdinalIgnoreCase))
                             return true;

                     }
                     return false;
                 }
                );
            if (pair == null)
                return null;
            return pair.Split('=')[1];
        }
    }
}
