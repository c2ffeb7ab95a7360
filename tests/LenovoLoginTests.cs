/*
 * Drives the Lenovo login through environment variables and a temporary state file. The tests
 * treat LYSDK_TOKEN as the token a login returns and the state file's text as the signed-in token.
 * Because both variables belong to the whole process, these tests depend on the test
 * parallelization that ServerFixture's assembly attribute switches off.
 */
using System;
using System.IO;
using System.Reflection;
using TorlaVex.Account.LenovoChannel;
using TorlaVex.Account.Login;
using TorlaVex.Account.Model;
using Xunit;

public class LenovoLoginTests : IClassFixture<ServerFixture>, IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file, so each test starts with no one signed in.
    /// </summary>
    readonly string state = Path.GetTempFileName();
    readonly LenovoLogin login;

    public LenovoLoginTests(ServerFixture server)
    {
        Environment.SetEnvironmentVariable("LYSDK_STATE_FILE", state);
        Environment.SetEnvironmentVariable("LYSDK_TOKEN", "lenovo-bob-token");
        login = new LenovoLogin(server.Scm);
    }

    public void Dispose()
    {
        File.Delete(state);
    }

    [Fact]
    public void LoginByIdNeedsASignedInToken()
    {
        // With the state file still empty there is no signed-in token, so no account is returned.
        Assert.Null(login.LoginById("bob"));

        File.WriteAllText(state, "lenovo-bob-token");
        var acc = login.LoginById("bob");

        Assert.Equal("bob", acc.Id);
        Assert.Equal("lenovo-bob-token", acc.Token);
        var f = Assert.Single(acc.Functions);
        Assert.Equal("pdf-export", f.FunctionId);
        Assert.Equal(3, f.UseNumber);
        Assert.Equal(new DateTime(2026, 1, 31), f.DateExpired);
    }

    [Fact]
    public void TokenLookupFillsLenovoIdEvenWithoutAccount()
    {
        // GetAccountByToken is not public, so the test reaches it through reflection.
        var byToken = typeof(LenovoLogin).GetMethod("GetAccountByToken", BindingFlags.NonPublic | BindingFlags.Instance);

        var acc = (AccountInfo)byToken.Invoke(login, new object[] { "lenovo-bob-token" });
        Assert.Equal("bob", acc.UserName);
        // LenovoId holds the id the server matched to the token, kept in
        // ServerCommunicateManager.LenovoID.
        Assert.Equal("10004711", login.LenovoId);

        Assert.Null(byToken.Invoke(login, new object[] { "unknown" }));
        // A token the server doesn't know gives a 404 and so a null JObject; the manager then sets
        // LenovoID to null, which clears the id left by the previous lookup.
        Assert.Null(login.LenovoId);
    }

    [Fact]
    public void DeviceIdIsTheMachineId()
    {
        var id = File.ReadAllText("/etc/machine-id").Trim();

        Assert.Equal(id, login.GetDeviceId());
        // The second call checks that repeated calls give the same id.
        Assert.Equal(id, login.GetDeviceId());
    }

    [Fact]
    public void SdkLoginAndLogoutReachTheCallbacks()
    {
        // Init must succeed before the SDK's login and logout can reach the callbacks.
        Assert.True(login.Init());

        LenovoSDK_x86.LYSDK_LidLogin();
        Assert.Equal("lenovo-bob-token", login.LenovoToken);

        LenovoSDK_x86.LYSDK_LidLogout();
        Assert.Null(login.LenovoToken);

        // A login that ends with no token takes the one in the login status.
        File.WriteAllText(state, "status-token");
        // An empty LYSDK_TOKEN makes the login end with no token.
        Environment.SetEnvironmentVariable("LYSDK_TOKEN", "");
        LenovoSDK_x86.LYSDK_LidLogin();
        Assert.Equal("status-token", login.LenovoToken);
    }
}
