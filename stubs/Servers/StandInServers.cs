// Stand-in for the two servers that EVTALOR talks to, on 127.0.0.1; neither is the real service:
// - the licence server of EVTALOR.Core's ApiService: POST <base>/login always refuses (403), so no licence is ever granted;
// - the sign-in service (Supabase Auth) of CalteLin's SupabaseManager: POST /auth/v1/token with the password
//   or refresh_token grant, for the users of a JSON file (users.json).
namespace EVTALOR.Stubs.Servers;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public record StandInUser(string Email, string Password, bool Confirmed);

public sealed class StandInServers : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<StandInUser> _users;
    /// <summary>
    /// Tokens live only in memory, so a restart invalidates every saved session, unlike Supabase
    /// Auth, which keeps them.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _refreshTokens = new(); // token -> e-mail

    public string BaseUrl { get; }

    /// <summary>Port 0 takes a free port.</summary>
    public StandInServers(int port, string usersFile)
    {
        _users = JsonConvert.DeserializeObject<List<StandInUser>>(File.ReadAllText(usersFile)) ?? new();
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        BaseUrl = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(BaseUrl + "/");
        _listener.Start();
        Task.Run(ServeAsync);
    }

    public static void Main(string[] args)
    {
        using var servers = new StandInServers(args.Length > 0 ? int.Parse(args[0]) : 54321, Path.Combine(AppContext.BaseDirectory, "users.json"));
        Console.WriteLine($"EVTALOR_API_URL={servers.BaseUrl}/api/auth");
        Console.WriteLine($"CALTELIN_SUPABASE_URL={servers.BaseUrl}");
        Console.WriteLine("Enter encerra.");
        Console.ReadLine();
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch { return; }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            (int status, object answer) = Answer(context.Request.Url!.AbsolutePath, context.Request.QueryString["grant_type"], body);
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    /// <summary>
    /// No apikey header is checked, whereas the Supabase gateway refuses requests without one.
    /// </summary>
    private (int, object) Answer(string path, string? grantType, string body)
    {
        if (path.EndsWith("/login"))
            return (403, new { success = false, message = "Licença não concedida por este servidor de teste." });
        if (path != "/auth/v1/token")
            return (404, new { message = "Não encontrado." });

        var request = JObject.Parse(body);
        string? email;
        if (grantType == "password")
        {
            var user = _users.FirstOrDefault(u => u.Email == (string?)request["email"] && u.Password == (string?)request["password"]);
            if (user == null) return Refusal("invalid_credentials", "Invalid login credentials");
            if (!user.Confirmed) return Refusal("email_not_confirmed", "Email not confirmed");
            email = user.Email;
        }
        else if (grantType != "refresh_token" || !_refreshTokens.TryRemove((string?)request["refresh_token"] ?? "", out email))
        {
            return Refusal("refresh_token_not_found", "Invalid Refresh Token");
        }

        string refreshToken = NewToken();
        _refreshTokens[refreshToken] = email;
        // The access token is random hex rather than the signed JWT Supabase Auth issues, and the
        // answer has none of its expiry fields.
        return (200, new { access_token = NewToken(), token_type = "bearer", refresh_token = refreshToken, user = new { email } });
    }

    private static (int, object) Refusal(string code, string message) => (400, new { code = 400, error_code = code, msg = message });

    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

    public void Dispose() => _listener.Close();
}
