/*
 * Does the host program's part: points the server manager at the account server, sets the app
 * settings, creates one login channel and runs one command on it.
 * Usage: Example.exe <server address> alipay url <appId> | match <address> | redirect <address> | id <id>
 *                                     lenovo|microsoft login | loginbyid <id> | logout | deviceid
 */
using System;
using TorlaVex.Account.Interface;
using TorlaVex.Account.Login;
using TorlaVex.Account.Model;
using TorlaVex.ServerCommunicate;

class Program
{
    /// <summary>
    /// Expects at least three arguments: the server address, the channel and the command; a fourth
    /// argument is optional and becomes null when it is absent.
    /// </summary>
    static void Main(string[] args)
    {
        var scm = new ServerCommunicateManager(args[0]);
        // These three settings are static, so every ServerCommunicateManager instance shares them;
        // they are set before any login object is built from the manager.
        ServerCommunicateManager.MchId = "example-mch";
        ServerCommunicateManager.AppId = "example-app";
        ServerCommunicateManager.LenovoKey = "example-key";
        string arg = args.Length > 3 ? args[3] : null;

        // The payment-provider channel is driven through its web-login members rather than
        // ILoginout, so it is handled here and returns before the try block below.
        if (args[1] == "alipay")
        {
            switch (args[2])
            {
                // Only "url" passes the fourth argument as the app id; the other commands build
                // the login with a null app id and use the argument as a URL or id instead.
                case "url": Console.WriteLine(new AlipayLogin(arg, scm).Login_WebURL); break;
                case "match": Console.WriteLine(new AlipayLogin(null, scm).NavigationURLIsMatch(new Uri(arg))); break;
                case "redirect": Print(new AlipayLogin(null, scm).GetAccountByRedirectUrl(arg)); break;
                case "id": Print(new AlipayLogin(null, scm).GetAccountById(arg)); break;
            }
            return;
        }

        // Any channel name other than "lenovo" selects the store login, so "microsoft" and a
        // misspelt name behave the same way.
        ILoginout login = args[1] == "lenovo" ? (ILoginout)new LenovoLogin(scm) : new MicrosoftStoreLogin();
        try
        {
            // An unknown command matches no case and prints nothing.
            switch (args[2])
            {
                case "login": Print(login.Login()); break;
                case "loginbyid": Print(login.LoginById(arg)); break;
                case "logout": login.Logout(); Console.WriteLine("logged out"); break;
                case "deviceid": Console.WriteLine(login.GetDeviceId()); break;
            }
        }
        catch (Exception ex)
        {
            // Only the exception's type name and message are printed, and the program then ends
            // normally.
            Console.WriteLine(ex.GetType().Name + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Writes one line for the account and one indented line for each function, or the word "null"
    /// when there is no account.
    /// </summary>
    static void Print(AccountInfo a)
    {
        if (a == null)
        {
            Console.WriteLine("null");
            return;
        }
        // The :s format writes each date in sortable ISO form, for example yyyy-MM-ddTHH:mm:ss.
        Console.WriteLine($"Id={a.Id} UserName={a.UserName} LoginType={a.LoginType} IsVip={a.IsVip} VipExpired={a.VipExpired:s} Token={a.Token} CacheTime={a.CacheTime:s}");
        // A null Functions array is treated as empty, so an account without functions prints only
        // its first line.
        foreach (var f in a.Functions ?? new Function[0])
            Console.WriteLine($"  Function {f.FunctionId} PurchaseType={f.PurchaseType} TimeStart={f.TimeStart:s} DateExpired={f.DateExpired:s} UseNumber={f.UseNumber}");
    }
}
