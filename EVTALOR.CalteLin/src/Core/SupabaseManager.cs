namespace EVTALOR.CalteLin.Core;

using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Sessão do usuário no serviço de login (Supabase Auth, API REST). CALTELIN_SUPABASE_URL and
/// CALTELIN_SUPABASE_KEY point it at another service; the session is kept in session.json.
/// </summary>
public static class SupabaseManager
{
    private static readonly HttpClient Http = new();
    private static string Url => Environment.GetEnvironmentVariable("CALTELIN_SUPABASE_URL") ?? "https://library.example";
    private static string Key => Environment.GetEnvironmentVariable("CALTELIN_SUPABASE_KEY") ?? string.Empty;
    private static string SessionFile => Path.Combine(SettingsManager.Folder, "session.json");

    /// <summary>
    /// E-mail do usuário conectado; null sem sessão.
    /// </summary>
    public static string? CurrentUser { get; private set; }

    /// <summary>
    /// Status code and body of the last refused request.
    /// </summary>
    public static string? LastSessionError { get; private set; }

    public static Task<bool> LoginAsync(string email, string password)
        => RequestTokenAsync("password", new { email, password });

    /// <summary>
    /// Never throws: no stored session, a refusal or no connection give false; a refused session is deleted.
    /// </summary>
    public static async Task<bool> TryAutoLoginAsync()
    {
        try
        {
            if (!File.Exists(SessionFile)) return false;
            var session = JObject.Parse(File.ReadAllText(SessionFile));
            if (await RequestTokenAsync("refresh_token", new { refresh_token = (string?)session["refresh_token"] }))
                return true;
            File.Delete(SessionFile);
        }
        catch { }
        return false;
    }

    public static void Logout()
    {
        CurrentUser = null;
        if (File.Exists(SessionFile)) File.Delete(SessionFile);
    }

    private static async Task<bool> RequestTokenAsync(string grantType, object body)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, $"{Url}/auth/v1/token?grant_type={grantType}")
        {
            Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
        };
        request.Headers.Add("apikey", Key);
        using var response = await Http.SendAsync(request);
        string answer = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            LastSessionError = $"{(int)response.StatusCode}: {answer}";
            return false;
        }

        var json = JObject.Parse(answer);
        CurrentUser = (string?)json["user"]?["email"];
        LastSessionError = null;
        Directory.CreateDirectory(SettingsManager.Folder);
        File.WriteAllText(SessionFile, JsonConvert.SerializeObject(new { refresh_token = (string?)json["refresh_token"], email = CurrentUser }));
        return true;
    }
}
