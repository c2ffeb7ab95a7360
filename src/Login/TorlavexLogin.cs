using System;
using TorlaVex.Account.Model;

namespace TorlaVex.Account.Login
{
    /// <summary>
    /// A web login whose embedded browser ends on a redirect address that names the account.
    /// </summary>
    abstract class TorlavexLogin
    {
        public abstract string Login_WebURL { get; }
        public abstract AccountInfo GetAccountByRedirectUrl(string url);
        public abstract AccountInfo GetAccountById(string userId);
        public abstract bool NavigationURLIsMatch(Uri url);
    }
}
