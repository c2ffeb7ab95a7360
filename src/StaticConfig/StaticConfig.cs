namespace TorlaVex.Account.StaticConfig
{
    static class StaticConfig
    {
        /// <summary>
        /// The payment provider's web login page: {0} is the app id, {1} the percent-encoded
        /// redirect address.
        /// </summary>
        public const string ALILogin_WebURL = "https://auth.payments.example/oauth2/appToAppAuth.htm?app_id={0}&redirect_uri={1}";
    }
}
