using System;
using System.Threading.Tasks;
using EVTALOR.CalteLin.Core;

/// <summary>
/// Implementação da interface de autenticação para o add-in CalteLin.
/// Faz a ponte com o SupabaseManager.
/// </summary>
public class SupabaseLoginService : ILoginService
{
    /// <summary>
    /// Access depends only on whether SupabaseManager holds a current user; no request is made.
    /// </summary>
    public bool CheckAccess()
    {
        return SupabaseManager.CurrentUser != null;
    }

    /// <summary>
    /// These members only pass calls through to the static SupabaseManager, so all instances share
    /// one session.
    /// </summary>
    public async Task<bool> TryAutoLoginAsync()
    {
        return await SupabaseManager.TryAutoLoginAsync();
    }

    public async Task<bool> LoginAsync(string email, string password)
    {
        return await SupabaseManager.LoginAsync(email, password);
    }

    public void Logout()
    {
        SupabaseManager.Logout();
    }
}
