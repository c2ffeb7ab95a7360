/*
 * Drives the payment-provider web login against the account server started by ServerFixture. The
 * tests check the login page address, which redirect addresses count as a match, and the accounts
 * found by redirect address and by id.
 */
using System;
using TorlaVex.Account.Login;
using TorlaVex.Common.Enums;
using Xunit;

public class AlipayLoginTests : IClassFixture<ServerFixture>
{
    const string Redirect = "https://pay.payments.example/appPay/api/authorize/callback/alipay";
    readonly AlipayLogin login;

    public AlipayLoginTests(ServerFixture server)
    {
        // The app id passed here must appear as app_id in Login_WebURL.
        login = new AlipayLogin("2021000000000001", server.Scm);
    }

    [Fact]
    public void LoginWebUrlCarriesAppIdAndEncodedRedirect()
    {
        // The redirect address is expected with every character percent-encoded, letters included,
        // so the test checks the encoded text just after the app id and at the very end.
        Assert.Contains("app_id=2021000000000001&redirect_uri=%68%74%74%70%73%3a%2f%2f%70%61%79%2e", login.Login_WebURL);
        Assert.EndsWith("%61%6c%69%70%61%79", login.Login_WebURL);
    }

    [Fact]
    public void NavigationMatchesOnlyTheRedirectHostWithUserId()
    {
        // A match needs both the redirect host and a userId query parameter; losing either one
        // gives false.
        Assert.True(login.NavigationURLIsMatch(new Uri(Redirect + "?x=1&userId=7")));
        Assert.False(login.NavigationURLIsMatch(new Uri(Redirect + "?x=1")));
        Assert.False(login.NavigationURLIsMatch(new Uri("https://other.example/callback?userId=7")));
    }

    [Fact]
    public void RedirectUrlGivesTheAccountWithoutToken()
    {
        // Here the id arrives in a "UserId" parameter, spelt with a capital U, among other query
        // parameters.
        var acc = login.GetAccountByRedirectUrl(Redirect + "?state=1&UserId=2088102100000001");

        Assert.Equal("2088102100000001", acc.Id);
        Assert.Equal("alice", acc.UserName);
        Assert.Equal(AccountCategory.TorlaVex, acc.LoginType);
        Assert.False(acc.IsVip);
        Assert.Equal(new DateTime(2025, 6, 30), acc.VipExpired);
        // An account found through the redirect address carries no token, while the lookup by id
        // below does.
        Assert.Null(acc.Token);
    }

    [Fact]
    public void AccountByIdCarriesTokenAndUnknownIdIsNull()
    {
        var acc = login.GetAccountById("2088102100000001");

        Assert.Equal("alice", acc.UserName);
        Assert.Equal("tv-alice-token", acc.Token);
        // An id the server doesn't hold gets a 404, which ServerCommunicateManager turns into
        // null.
        Assert.Null(login.GetAccountById("nobody"));
    }
}
