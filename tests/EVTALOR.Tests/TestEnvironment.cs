using System;
using System.IO;
using EVTALOR.Stubs.Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVTALOR.Tests;

/// <summary>
/// One temporary AppData (XDG_CONFIG_HOME) and one stand-in server, on a free port, for all tests.
/// </summary>
public static class TestEnvironment
{
    public static readonly StandInServers Servers;

    static TestEnvironment()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
        Servers = new StandInServers(0, Path.Combine(AppContext.BaseDirectory, "users.json"));
        Environment.SetEnvironmentVariable("CALTELIN_SUPABASE_URL", Servers.BaseUrl);
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "evtalor-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
