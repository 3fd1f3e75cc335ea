using System.Net;
using System.Web.Services.Protocols;
using Lnl.Video.Api.Interop;
using Xunit;

// Authenticate's tests need the stand-in service that tests/run.sh starts with the token "test-token".
public class LnrHttpVideoAuthenTests
{
    readonly ILnrHttpVideoAuthenticate plugin = new LnrHttpVideoAuthen.LnrHttpVideoAuthen();

    [Fact]
    public void DecodesBase64()
    {
        plugin.DecodeFromBase64String("aGVsbG8gd29ybGQ=", out string decoded);
        Assert.Equal("hello world", decoded);
    }

    /// <summary>
    /// An unknown controller and the "a00:ff::" address both expect result 1 with empty
    /// credentials. The apostrophes in the second row check that quoted values reach the query
    /// intact.
    /// </summary>
    [Theory]
    [InlineData("localhost:5080", "10.0.0.255", 1, "lobbyadmin", "lobbypass")]
    [InlineData("localhost:5443", "bob's-nvr", 0, "garageadmin", "garage'pass")]
    [InlineData("localhost:5080", "no-such-nvr", 1, "", "")]
    [InlineData("localhost:5080", "a00:ff::", 1, "", "")]
    [InlineData("localhost:5080", "192.168.0.2", 1, "gateadmin", "")]
    public void AuthenticateReadsTheControllersCredentials(string hostname, string lnvr, int useHttp, string username, string password)
    {
        Assert.Equal(1, plugin.Authenticate("test-token", 1, hostname, lnvr, useHttp, out string pUsername, out string pPassword));
        Assert.Equal(username, pUsername);
        Assert.Equal(password, pPassword);
    }

    [Fact]
    public void AuthenticateFailsOnAWrongTokenOrCertificateName()
    {
        Assert.Throws<SoapHeaderException>(() => plugin.Authenticate("wrong-token", 1, "localhost:5080", "lobby-nvr", 1, out _, out _));
        Assert.Throws<WebException>(() => plugin.Authenticate("test-token", 1, "127.0.0.1:5443", "lobby-nvr", 0, out _, out _));
    }
}
