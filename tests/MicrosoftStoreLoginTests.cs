/*
 * Runs the Microsoft Store login against the Windows user and store types. Their user list and
 * licence are static instances, so anything a test changes carries over to later tests until
 * Dispose resets the add-on licences and the sign-in status. The tests check the user name, the
 * VIP state taken from the add-on expiry dates, and the device id.
 */
using System;
using TorlaVex.Account.Login;
using TorlaVex.Common.Enums;
using Windows.Services.Store;
using Windows.System;
using Xunit;

public class MicrosoftStoreLoginTests : IDisposable
{
    readonly MicrosoftStoreLogin login = new MicrosoftStoreLogin();

    static StoreAppLicense License => StoreContext.GetForUser(null).GetAppLicenseAsync().Result;

    static User LocalUser => User.FindAllAsync().Result[0];

    public void Dispose()
    {
        License.AddOnLicenses.Clear();
        LocalUser.AuthenticationStatus = UserAuthenticationStatus.LocallyAuthenticated;
    }

    [Fact]
    public void LoginIsTheUnpaidLocalUser()
    {
        var acc = login.Login();

        Assert.False(string.IsNullOrWhiteSpace(acc.UserName));
        Assert.False(acc.IsVip);
        Assert.Equal(AccountCategory.Microsoft, acc.LoginType);
        // LoginById ignores its id here and gives the same user as Login.
        Assert.Equal(acc.UserName, login.LoginById("any").UserName);
        login.Logout();
    }

    [Fact]
    public void NoSignedInUserGivesAnUnnamedAccount()
    {
        LocalUser.AuthenticationStatus = UserAuthenticationStatus.Unauthenticated;

        // With the user unauthenticated, the expected name is a single space.
        Assert.Equal(" ", login.Login().UserName);
    }

    [Fact]
    public void AddOnPastTomorrowMakesVip()
    {
        var expiry = DateTime.Today.AddDays(30);
        // An add-on that expired three days ago has to be ignored without cancelling the one that
        // is still valid.
        License.AddOnLicenses.Add("old", new StoreLicense { ExpirationDate = DateTime.Today.AddDays(-3) });
        License.AddOnLicenses.Add("pro", new StoreLicense { ExpirationDate = expiry });

        var acc = login.Login();

        Assert.True(acc.IsVip);
        // VipExpired takes the expiry of the add-on that is still valid, 30 days from today.
        Assert.Equal(expiry, acc.VipExpired);
    }

    [Fact]
    public void AddOnEndingTodayIsNotVip()
    {
        // An expiry 23 hours after midnight today is not later than tomorrow, so the account is
        // not VIP.
        License.AddOnLicenses.Add("pro", new StoreLicense { ExpirationDate = DateTime.Today.AddHours(23) });

        Assert.False(login.Login().IsVip);
    }

    [Fact]
    public void DeviceIdIsTheMachineUuid()
    {
        // The id comes from the UUID that the Win32_ComputerSystemProduct query returns, so it
        // must parse as a GUID.
        Assert.True(Guid.TryParse(login.GetDeviceId(), out _));
    }
}
