/*
 * Tests ApiService.LoginAsync against two endpoints: the server that TestEnvironment starts, and
 * an address where nothing listens. Each test reads the endpoint from the EVTALOR_API_URL
 * environment variable, which it sets just before logging in.
 */
namespace EVTALOR.Tests;

using System;
using System.Threading.Tasks;
using EVTALOR.Core;
using Xunit;

public class ApiServiceTests
{
    [Fact]
    public async Task LoginIsRefusedWithTheServersMessage()
    {
        // Each test sets its own address, so whichever test runs first cannot leave its endpoint
        // for the other.
        Environment.SetEnvironmentVariable("EVTALOR_API_URL", TestEnvironment.Servers.BaseUrl + "/api/auth");

        var response = await ApiService.LoginAsync("ana@example.com", "senha123");

        Assert.False(response.Success);
        Assert.Equal("Licença não concedida por este servidor de teste.", response.Message);
    }

    [Fact]
    public async Task NoServerGivesConnectionFailure()
    {
        // Nothing is expected to answer on port 1 of the loopback address, so the login must end
        // in a connection failure instead of a server reply.
        Environment.SetEnvironmentVariable("EVTALOR_API_URL", "http://127.0.0.1:1/api/auth");

        var response = await ApiService.LoginAsync("ana@example.com", "senha123");

        Assert.False(response.Success);
        Assert.StartsWith("Falha de conexão", response.Message);
    }
}
