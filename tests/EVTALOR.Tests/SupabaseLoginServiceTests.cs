/*
 * Tests SupabaseLoginService through ILoginService against the server that TestEnvironment starts.
 * A successful login should keep a session that CheckAccess and TryAutoLoginAsync both see until
 * Logout. A refused login should leave the server's error code in
 * SupabaseManager.LastSessionError.
 */
namespace EVTALOR.Tests;

using System.Threading.Tasks;
using EVTALOR.CalteLin.Core;
using Xunit;

public class SupabaseLoginServiceTests
{
    private readonly ILoginService _service = new SupabaseLoginService();

    /// <summary>
    /// Reading Servers forces TestEnvironment's static constructor to run, which points
    /// CALTELIN_SUPABASE_URL at the server before any login.
    /// </summary>
    public SupabaseLoginServiceTests() => _ = TestEnvironment.Servers;

    [Fact]
    public async Task SessionIsStoredUntilLogout()
    {
        Assert.True(await _service.LoginAsync("ana@example.com", "senha123"));
        Assert.True(_service.CheckAccess());
        Assert.True(await _service.TryAutoLoginAsync());
        Assert.Equal("ana@example.com", SupabaseManager.CurrentUser);

        // Logout clears the stored session, so both the access check and auto-login fail
        // afterwards.
        _service.Logout();

        Assert.False(_service.CheckAccess());
        Assert.False(await _service.TryAutoLoginAsync());
    }

    [Fact]
    public async Task RefusalsLeaveTheServicesError()
    {
        Assert.False(await _service.LoginAsync("ana@example.com", "errada"));
        Assert.Contains("invalid_credentials", SupabaseManager.LastSessionError);

        // Another account with the right password is refused with email_not_confirmed rather than
        // invalid_credentials.
        Assert.False(await _service.LoginAsync("novo@example.com", "senha123"));
        Assert.Contains("email_not_confirmed", SupabaseManager.LastSessionError);
    }
}
