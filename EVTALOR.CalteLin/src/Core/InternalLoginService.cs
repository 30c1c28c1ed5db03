namespace EVTALOR.CalteLin.Core;

using System;
using System.Threading.Tasks;

/// <summary>
/// Implementação mock do serviço de login para validação do UI Acoplável nativo da API Revit.
/// </summary>
public class InternalLoginService : ILoginService
{
    /// <summary>
    /// Always succeeds without waiting, so every caller of this service is treated as signed in.
    /// </summary>
    public async Task<bool> TryAutoLoginAsync()
    {
        return await Task.FromResult(true); // Simulando que faz Auto Login com Token
    }

    public async Task<bool> LoginAsync(string email, string password)
    {
        return await Task.FromResult(true); // Modo Dev/Mock sem internet
    }

    public void Logout()
    {
    }

    /// <summary>
    /// Access is always granted.
    /// </summary>
    public bool CheckAccess() => true;
}
